// Stand-in for the game's objects: abstract objects and their save strings, body chunks that fall and stop at
// solid tiles, items, creatures and the player's eating, the dangle fruit and its stalk, explosions and
// cosmetic sprites.
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;

public class AbstractPhysicalObject
{
	public class AbstractObjectType : ExtEnum<AbstractObjectType>
	{
		public AbstractObjectType(string value, bool register = false) : base(value, register) { }
		public static readonly AbstractObjectType Creature = new("Creature", true), DangleFruit = new("DangleFruit", true), Spear = new("Spear", true);
	}

	public World world;
	public AbstractObjectType type;
	public PhysicalObject realizedObject;
	public WorldCoordinate pos;
	public EntityID ID;
	public int rippleLayer;
	public string[] unrecognizedAttributes;
	public string placedObjectOrigin;

	public AbstractPhysicalObject(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID)
	{
		this.world = world;
		this.type = type;
		this.realizedObject = realizedObject;
		this.pos = pos;
		this.ID = ID;
	}
	public AbstractRoom Room => world.abstractRooms[pos.room];

	public void Realize() => On.AbstractPhysicalObject._Realize.Call(this);
	internal void orig_Realize()
	{
		// Only a dangle fruit gets realized in this stub, so any other type keeps a null
		// realizedObject, whereas the game's Realize builds objects for many types, such as spears
		// and creatures.
		if (realizedObject == null && type == AbstractObjectType.DangleFruit)
		{
			realizedObject = new DangleFruit(this);
		}
	}
	public void RealizeInRoom()
	{
		Realize();
		realizedObject?.PlaceInRoom(Room.realizedRoom);
	}

	// The save string: fields joined by <oA>, with the ripple layer after <oB> on the ID.
	public override string ToString() => string.Join("<oA>", SaveFields().Concat(unrecognizedAttributes ?? new string[0]));
	protected virtual IEnumerable<string> SaveFields() => new[] { ID + (rippleLayer != 0 ? "<oB>" + rippleLayer : ""), type.value, pos.SaveToString() };
}

public class AbstractConsumable : AbstractPhysicalObject
{
	public int originRoom, placedObjectIndex;
	public bool isConsumed, rotted;
	public PlacedObject.ConsumableObjectData consumableData;

	public AbstractConsumable(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, PlacedObject.ConsumableObjectData consumableData)
		: base(world, type, realizedObject, pos, ID)
	{
		this.originRoom = originRoom;
		this.placedObjectIndex = placedObjectIndex;
		this.consumableData = consumableData;
	}

	// A placed item taken in a story game is recorded in the save, so that it does not spawn again.
	public void Consume()
	{
		if (!isConsumed && originRoom >= 0 && placedObjectIndex >= 0 && world.game.session is StoryGameSession story)
		{
			story.saveState.ReportConsumedItem(originRoom, placedObjectIndex);
		}
		isConsumed = true;
	}

	public static bool IsTypeConsumable(AbstractObjectType type) => On.AbstractConsumable._IsTypeConsumable.Call(type);
	/// <summary>
	/// Only the dangle fruit counts as consumable in this stub; the game's IsTypeConsumable also
	/// returns true for many other placed item types.
	/// </summary>
	internal static bool orig_IsTypeConsumable(AbstractObjectType type) => type == AbstractObjectType.DangleFruit;
	protected override IEnumerable<string> SaveFields() => base.SaveFields().Concat(new[] { originRoom.ToString(), placedObjectIndex.ToString() });
}

public abstract class UpdatableAndDeletable
{
	public Room room;
	public bool slatedForDeletetion;
	public virtual void Update(bool eu) { }
	public virtual void Destroy() => slatedForDeletetion = true;
}

public class BodyChunk
{
	public readonly PhysicalObject owner;
	public readonly int index;
	public Vector2 pos, lastPos, vel;
	public float rad, mass;
	public bool collideWithObjects = true;
	public IntVector2 contactPoint;

	public BodyChunk(PhysicalObject owner, int index, Vector2 pos, float rad, float mass)
	{
		this.owner = owner;
		this.index = index;
		this.pos = lastPos = pos;
		this.rad = rad;
		this.mass = mass;
	}
	public IntVector2 ContactPoint => contactPoint;
	public void HardSetPosition(Vector2 newPos)
	{
		pos = lastPos = newPos;
		vel = Vector2.zero;
	}
	public void MoveFromOutsideMyUpdate(bool eu, Vector2 newPos) => pos = newPos;

	// Falls, slows in the air and moves, then stops against solid tiles.
	public void Update()
	{
		lastPos = pos;
		vel.y -= owner.gravity * owner.room.gravity;
		vel *= owner.airFriction;
		pos += vel;
		SharedPhysics.TerrainCollisionData cd = new SharedPhysics.TerrainCollisionData().Set(pos, lastPos, vel, rad, new IntVector2(0, 0), false);
		cd = SharedPhysics.HorizontalCollision(owner.room, SharedPhysics.VerticalCollision(owner.room, cd));
		pos = cd.pos;
		vel = cd.vel;
		contactPoint = cd.contactPoint;
	}
}

public class PhysicalObject : UpdatableAndDeletable
{
	public class BodyChunkConnection { }

	public AbstractPhysicalObject abstractPhysicalObject;
	public BodyChunk[] bodyChunks;
	public BodyChunkConnection[] bodyChunkConnections;
	public float airFriction = 0.999f, gravity = 0.9f, bounce, surfaceFriction, waterFriction, buoyancy;
	public int collisionLayer;
	public readonly List<Creature.Grasp> grabbedBy = new();

	public PhysicalObject(AbstractPhysicalObject abstractPhysicalObject) => this.abstractPhysicalObject = abstractPhysicalObject;
	public BodyChunk firstChunk => bodyChunks[0];

	public override void Update(bool eu)
	{
		foreach (BodyChunk chunk in bodyChunks)
		{
			chunk.Update();
		}
	}
	public virtual void PlaceInRoom(Room placeRoom)
	{
		placeRoom.AddObject(this);
		foreach (BodyChunk chunk in bodyChunks)
		{
			chunk.HardSetPosition(placeRoom.MiddleOfTile(abstractPhysicalObject.pos));
		}
	}
	public virtual void HitByWeapon(Weapon weapon) { }
	public virtual void HitByExplosion(float hitFac, Explosion explosion, int hitChunk) => On.PhysicalObject._HitByExplosion.Call(this, hitFac, explosion, hitChunk);
	// The blast pushes the object away from its centre.
	internal void orig_HitByExplosion(float hitFac, Explosion explosion, int hitChunk) => bodyChunks[hitChunk].vel += Custom.DirVec(explosion.pos, bodyChunks[hitChunk].pos) * hitFac * 5f;
}

public class PlayerCarryableItem : PhysicalObject
{
	public Color color, blinkColor = new(1f, 1f, 1f);
	public int blink;
	public PlayerCarryableItem(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }
}

public class Weapon : PlayerCarryableItem
{
	public Weapon(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) => bodyChunks = new[] { new BodyChunk(this, 0, default, 5f, 0.07f) };
}

public class Spear : Weapon
{
	public Spear(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }
}

public interface IPlayerEdible
{
	int FoodPoints { get; }
	bool Edible { get; }
	void BitByPlayer(Creature.Grasp grasp, bool eu);
}

public class Creature : PhysicalObject
{
	public class Grasp
	{
		public readonly Creature grabber;
		public readonly PhysicalObject grabbed;
		public Grasp(Creature grabber, PhysicalObject grabbed)
		{
			this.grabber = grabber;
			this.grabbed = grabbed;
			grabber.grasps.Add(this);
			grabbed.grabbedBy.Add(this);
		}
		public void Release()
		{
			grabber.grasps.Remove(this);
			grabbed.grabbedBy.Remove(this);
		}
	}

	public readonly List<Grasp> grasps = new();
	public int stun;
	public Creature(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) => bodyChunks = new[] { new BodyChunk(this, 0, default, 9f, 0.5f) };
	public BodyChunk mainBodyChunk => firstChunk;
	public void Stun(int st) => stun = Math.Max(stun, st);
	public override void Update(bool eu)
	{
		base.Update(eu);
		stun = Math.Max(0, stun - 1);
	}
}

public class Player : Creature
{
	public enum ObjectGrabability { CantGrab, OneHand, BigOneHand }

	public int FoodInStomach, quarterFoodPoints;
	public Player(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }

	public ObjectGrabability Grabability(PhysicalObject obj) => On.Player._Grabability.Call(this, obj);
	/// <summary>
	/// Unhooked, this never gives CantGrab, so Grab always succeeds here, and the enum lacks the
	/// game's TwoHands and Drag values; the game decides grabability case by case for many object
	/// types.
	/// </summary>
	internal ObjectGrabability orig_Grabability(PhysicalObject obj) => obj is Weapon ? ObjectGrabability.OneHand : ObjectGrabability.BigOneHand;
	public bool IsObjectThrowable(PhysicalObject obj) => On.Player._IsObjectThrowable.Call(this, obj);
	internal bool orig_IsObjectThrowable(PhysicalObject obj) => obj is Weapon;
	public int NourishmentOfObjectEaten(IPlayerEdible eatenObject) => On.Player._NourishmentOfObjectEaten.Call(this, eatenObject);
	// In quarter pips: four to each food point.
	internal int orig_NourishmentOfObjectEaten(IPlayerEdible eatenObject) => eatenObject.FoodPoints * 4;

	public bool Grab(PhysicalObject obj)
	{
		if (Grabability(obj) == ObjectGrabability.CantGrab)
		{
			return false;
		}
		new Grasp(this, obj);
		return true;
	}
	// Bites the first held thing that can be eaten.
	public void BiteEdibleObject(bool eu)
	{
		Grasp grasp = grasps.FirstOrDefault(g => g.grabbed is IPlayerEdible edible && edible.Edible);
		(grasp?.grabbed as IPlayerEdible)?.BitByPlayer(grasp, eu);
	}
	public void ObjectEaten(IPlayerEdible edible)
	{
		// Food is added with no cap here, so FoodInStomach can pass any stomach size, unlike the
		// game, where adding food stops at the slugcat's maximum.
		quarterFoodPoints += NourishmentOfObjectEaten(edible);
		FoodInStomach += quarterFoodPoints / 4;
		quarterFoodPoints %= 4;
	}
}

public class Scavenger : Creature
{
	public Scavenger(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }
	// Scavengers value spears above anything else they can carry.
	public int CollectScore(PhysicalObject obj) => On.Scavenger._CollectScore.Call(this, obj);
	/// <summary>
	/// Fixed scores of 3 for a spear and 1 for anything else, whereas the game's scavenger scoring
	/// weighs many item types and conditions and can rule items out.
	/// </summary>
	internal int orig_CollectScore(PhysicalObject obj) => obj is Spear ? 3 : 1;
	public int WeaponScore(PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection) => On.Scavenger._WeaponScore.Call(this, obj, pickupDropInsteadOfWeaponSelection);
	internal int orig_WeaponScore(PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection) => obj is Spear ? 3 : 1;
}

public class Explosion : UpdatableAndDeletable
{
	public Vector2 pos;
	public float rad;
	public Explosion(Room room, Vector2 pos, float rad)
	{
		this.room = room;
		this.pos = pos;
		this.rad = rad;
	}
	// Hits each object within reach once, harder the nearer it is, and is gone.
	public override void Update(bool eu)
	{
		// This stub's blast acts in a single update, only pushes, and then destroys itself, while
		// the game's explosion lasts several frames and can also stun and damage creatures.
		foreach (PhysicalObject obj in room.updateList.OfType<PhysicalObject>().ToList())
		{
			float hitFac = 1f - Vector2.Distance(obj.firstChunk.pos, pos) / rad;
			if (hitFac > 0f)
			{
				obj.HitByExplosion(hitFac, this, 0);
			}
		}
		Destroy();
	}
}

public class DangleFruit : PlayerCarryableItem, IDrawable, IPlayerEdible
{
	public class AbstractDangleFruit : AbstractConsumable
	{
		// Set once the fruit has come off its stalk.
		public bool picked;
		public AbstractDangleFruit(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, bool picked, PlacedObject.ConsumableObjectData consumableData)
			: base(world, AbstractObjectType.DangleFruit, realizedObject, pos, ID, originRoom, placedObjectIndex, consumableData) => this.picked = picked;
		protected override IEnumerable<string> SaveFields() => base.SaveFields().Concat(new[] { picked ? "1" : "0" });
	}

	public class Stalk : UpdatableAndDeletable, IDrawable
	{
		public DangleFruit fruit;
		public Vector2 stuckPos;
		public float ropeLength, connRad;
		public Vector2[,] segs;
		public Vector2[] displacements;
		public int releaseCounter;

		public Stalk(DangleFruit fruit, Room room, Vector2 fruitPos) => On.DangleFruit.Stalk._ctor.Call(this, fruit, room, fruitPos);
		// Hangs from the ceiling above the fruit, a segment to every 15 units of rope.
		internal void orig_ctor(DangleFruit fruit, Room room, Vector2 fruitPos)
		{
			this.fruit = fruit;
			IntVector2 tile = room.GetTilePosition(fruitPos);
			while (!room.GetTile(tile.x, tile.y + 1).Solid)
			{
				tile.y++;
			}
			stuckPos = new Vector2(fruitPos.x, tile.y * 20f + 20f);
			ropeLength = Vector2.Distance(stuckPos, fruitPos);
			segs = new Vector2[Math.Max(1, (int)(ropeLength / 15f)), 3];
			for (int i = 0; i < segs.GetLength(0); i++)
			{
				segs[i, 0] = segs[i, 1] = Vector2.Lerp(stuckPos, fruitPos, (i + 1f) / segs.GetLength(0));
			}
			connRad = ropeLength / segs.GetLength(0);
			displacements = new Vector2[segs.GetLength(0)];
		}

		public override void Update(bool eu) => On.DangleFruit.Stalk._Update.Call(this, eu);
		// The fruit comes off when the release counter runs down below 2; until then each segment falls and
		// hangs within connRad of the one before it, and the fruit within connRad of the last.
		internal void orig_Update(bool eu)
		{
			if (fruit == null)
			{
				return;
			}
			if (releaseCounter > 0 && --releaseCounter < 2)
			{
				((AbstractDangleFruit)fruit.abstractPhysicalObject).picked = true;
				fruit.stalk = null;
				fruit = null;
				return;
			}
			Vector2 anchor = stuckPos;
			for (int i = 0; i < segs.GetLength(0); i++)
			{
				segs[i, 1] = segs[i, 0];
				segs[i, 0].y -= room.gravity;
				HangFrom(ref segs[i, 0], anchor);
				anchor = segs[i, 0];
			}
			if (HangFrom(ref fruit.firstChunk.pos, anchor))
			{
				fruit.firstChunk.vel = Vector2.zero;
			}
		}
		bool HangFrom(ref Vector2 point, Vector2 anchor)
		{
			Vector2 rope = point - anchor;
			if (rope.magnitude <= connRad)
			{
				return false;
			}
			point = anchor + rope * (connRad / rope.magnitude);
			return true;
		}

		public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
		{
			sLeaser.sprites = new FSprite[] { TriangleMesh.MakeLongMesh(segs.GetLength(0), false, false) };
			AddToContainer(sLeaser, rCam, null);
		}
		public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => On.DangleFruit.Stalk._DrawSprites.Call(this, sLeaser, rCam, timeStacker, camPos);
		// Each segment is a quad two units wide from the point before it.
		internal void orig_DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
		{
			TriangleMesh mesh = (TriangleMesh)sLeaser.sprites[0];
			Vector2 last = stuckPos;
			for (int i = 0; i < segs.GetLength(0); i++)
			{
				Vector2 point = Vector2.Lerp(segs[i, 1], segs[i, 0], timeStacker), side = Custom.PerpendicularVector(last - point);
				mesh.MoveVertice(i * 4, last - side - camPos);
				mesh.MoveVertice(i * 4 + 1, last + side - camPos);
				mesh.MoveVertice(i * 4 + 2, point - side - camPos);
				mesh.MoveVertice(i * 4 + 3, point + side - camPos);
				last = point;
			}
			if (slatedForDeletetion || room != rCam.room)
			{
				sLeaser.CleanSpritesAndRemove();
			}
		}
		public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) => sLeaser.sprites[0].color = palette.blackColor;
		public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner) => sLeaser.AddSpritesToContainer(newContatiner ?? rCam.ReturnFContainer("Background"));
	}

	public Stalk stalk;
	public int bites = 3;
	public Vector2 rotation, lastRotation;
	public float darkness;
	public bool convertToRot;

	public DangleFruit(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) => On.DangleFruit._ctor.Call(this, abstractPhysicalObject);
	internal void orig_ctor(AbstractPhysicalObject abstractPhysicalObject)
	{
		bodyChunks = new[] { new BodyChunk(this, 0, default, 8f, 0.2f) };
		bodyChunkConnections = new BodyChunkConnection[0];
		buoyancy = 0.4f;
		color = new Color(0f, 0f, 1f);
		rotation = lastRotation = new Vector2(0f, -1f);
	}
	public AbstractConsumable AbstrConsumable => abstractPhysicalObject as AbstractConsumable;

	// A placed fruit not yet picked hangs at its placement on a new stalk.
	public override void PlaceInRoom(Room placeRoom)
	{
		base.PlaceInRoom(placeRoom);
		if (abstractPhysicalObject is AbstractDangleFruit { picked: false } fruit && fruit.placedObjectIndex >= 0 && fruit.placedObjectIndex < placeRoom.roomSettings.placedObjects.Count)
		{
			firstChunk.HardSetPosition(placeRoom.roomSettings.placedObjects[fruit.placedObjectIndex].pos);
			stalk = new Stalk(this, placeRoom, firstChunk.pos);
			placeRoom.AddObject(stalk);
		}
	}

	public override void Update(bool eu) => On.DangleFruit._Update.Call(this, eu);
	// Under Watcher a fruit left past the end of the cycle rots.
	internal void orig_Update(bool eu)
	{
		base.Update(eu);
		lastRotation = rotation;
		if (ModManager.Watcher && room.world.rainCycle.timer > room.world.rainCycle.cycleLength)
		{
			convertToRot = AbstrConsumable.rotted = true;
		}
	}

	public void BitByPlayer(Creature.Grasp grasp, bool eu) => On.DangleFruit._BitByPlayer.Call(this, grasp, eu);
	internal void orig_BitByPlayer(Creature.Grasp grasp, bool eu)
	{
		bites--;
		room.PlaySound(bites == 0 ? SoundID.Slugcat_Eat_Dangle_Fruit : SoundID.Slugcat_Bite_Dangle_Fruit, firstChunk);
		firstChunk.MoveFromOutsideMyUpdate(eu, grasp.grabber.mainBodyChunk.pos);
		if (bites < 1)
		{
			((Player)grasp.grabber).ObjectEaten(this);
			grasp.Release();
			Destroy();
		}
	}
	public int FoodPoints => 1;
	public bool Edible => true;

	public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) => On.DangleFruit._InitiateSprites.Call(this, sLeaser, rCam);
	internal void orig_InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
	{
		sLeaser.sprites = new[] { new FSprite("Futile_White"), new FSprite("Futile_White") };
		AddToContainer(sLeaser, rCam, null);
	}
	public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => On.DangleFruit._DrawSprites.Call(this, sLeaser, rCam, timeStacker, camPos);
	internal void orig_DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
	{
		Vector2 pos = Vector2.Lerp(firstChunk.lastPos, firstChunk.pos, timeStacker);
		darkness = rCam.room.Darkness(pos);
		foreach (FSprite sprite in sLeaser.sprites)
		{
			sprite.x = pos.x - camPos.x;
			sprite.y = pos.y - camPos.y;
			sprite.rotation = Custom.VecToDeg(Vector3.Slerp(lastRotation, rotation, timeStacker));
		}
		if (slatedForDeletetion || room != rCam.room)
		{
			sLeaser.CleanSpritesAndRemove();
		}
	}
	public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) => On.DangleFruit._ApplyPalette.Call(this, sLeaser, rCam, palette);
	internal void orig_ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
	{
		sLeaser.sprites[0].color = Color.Lerp(color, palette.blackColor, darkness);
		sLeaser.sprites[1].color = palette.blackColor;
	}
	public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner) => On.DangleFruit._AddToContainer.Call(this, sLeaser, rCam, newContatiner);
	internal void orig_AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner) => sLeaser.AddSpritesToContainer(newContatiner ?? rCam.ReturnFContainer("Items"));
}

public class CosmeticSprite : UpdatableAndDeletable, IDrawable
{
	public Vector2 pos, lastPos, vel;
	public override void Update(bool eu)
	{
		lastPos = pos;
		pos += vel;
	}
	public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) { }
	public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
	{
		if (slatedForDeletetion || room != rCam.room)
		{
			sLeaser.CleanSpritesAndRemove();
		}
	}
	public virtual void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette) { }
	public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner) => sLeaser.AddSpritesToContainer(newContatiner ?? rCam.ReturnFContainer("Foreground"));
}

public class EggBugEgg
{
	public class LiquidDrip : CosmeticSprite
	{
		readonly Color color;
		int life;
		public LiquidDrip(Vector2 pos, Vector2 vel, Color color)
		{
			this.pos = lastPos = pos;
			this.vel = vel;
			this.color = color;
		}
		// Falls, and dries up after a second.
		public override void Update(bool eu)
		{
			vel.y -= room.gravity * 0.9f;
			base.Update(eu);
			if (++life > 40)
			{
				Destroy();
			}
		}
		public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
		{
			sLeaser.sprites = new[] { new FSprite("Futile_White") { scale = 0.1f, color = color } };
			AddToContainer(sLeaser, rCam, null);
		}
		public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
		{
			sLeaser.sprites[0].x = Mathf.Lerp(lastPos.x, pos.x, timeStacker) - camPos.x;
			sLeaser.sprites[0].y = Mathf.Lerp(lastPos.y, pos.y, timeStacker) - camPos.y;
			base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
		}
	}
}

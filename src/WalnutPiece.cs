/*
 * An edible, carryable walnut piece that draws as two layered sprites and is eaten in three bites.
 * Its mirroring, size and colour are rolled once from the object's ID seed. Its rotation follows
 * the holder or rolls on the ground. DrawSprites picks a frame from the remaining bites, while
 * ApplyPalette darkens the base layer.
 */
using UnityEngine;

namespace MoreFlora;

public class WalnutPiece : PlayerCarryableItem, IDrawable, IPlayerEdible
{
	public Vector2 rotation;
	public Vector2 lastRotation;
	public float darkness;
	public float lastDarkness;
	public Color blackColor;
	public float size;
	public int flip;
	/// <summary>
	/// DrawSprites maps the remaining bites onto frames 0 to 2.
	/// </summary>
	public int bites = 3;
	public WalnutPiece(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
	{
		this.bodyChunks = new BodyChunk[1];
		this.bodyChunks[0] = new BodyChunk(this, 0, new Vector2(0f, 0f), 8f, 0.2f);
		this.bodyChunkConnections = new PhysicalObject.BodyChunkConnection[0];
		this.airFriction = 0.999f;
		this.gravity = 0.9f;
		this.bounce = 0.2f;
		this.surfaceFriction = 0.7f;
		this.collisionLayer = 0;
		this.waterFriction = 0.95f;
		this.buoyancy = 1.1f;
		// Seeds the global random from the object ID, so the same piece always rolls the same
		// look. The previous state is restored at the end.
		UnityEngine.Random.State state = UnityEngine.Random.state;
		UnityEngine.Random.InitState(this.abstractPhysicalObject.ID.RandomSeed);
		// flip is -1 or 1 and mirrors both sprites horizontally.
		this.flip = ((UnityEngine.Random.Range(0, 2) != 0) ? -1 : 1);
		this.size = Mathf.Lerp(0.85f, 1.15f, RWCustom.Custom.PushFromHalf(UnityEngine.Random.value, 0.5f));
		// Hue is between 40 and 60 degrees, divided by 360 for HSL2RGB's 0..1 range.
		base.color = RWCustom.Custom.HSL2RGB(Mathf.Lerp(40f, 60f, RWCustom.Custom.PushFromHalf(UnityEngine.Random.value, 0.25f)) / 360f, Mathf.Lerp(0.3f, 0.6f, RWCustom.Custom.PushFromHalf(UnityEngine.Random.value, 0.25f)), Mathf.Lerp(0.6f, 0.9f, RWCustom.Custom.PushFromHalf(UnityEngine.Random.value, 0.25f)));
		UnityEngine.Random.state = state;
	}

	public override void Update(bool eu)
	{
		base.Update(eu);
		// With dev tools on, holding B pushes the piece toward the mouse by 3 per tick.
		if (this.room.game.devToolsActive && Input.GetKey("b"))
		{
			base.firstChunk.vel += RWCustom.Custom.DirVec(base.firstChunk.pos, (Vector2)Futile.mousePosition) * 3f;
		}
		this.lastRotation = this.rotation;
		if (this.grabbedBy.Count > 0)
		{
			// While held, it turns across the line to the holder's main chunk. y is made
			// non-negative so it never points downward.
			this.rotation = RWCustom.Custom.PerpendicularVector(RWCustom.Custom.DirVec(base.firstChunk.pos, this.grabbedBy[0].grabber.mainBodyChunk.pos));
			this.rotation.y = Mathf.Abs(this.rotation.y);
		}
		if (base.firstChunk.ContactPoint.y < 0)
		{
			// On the ground it rolls: the rotation turns by a tenth of the horizontal speed, and
			// that speed drops by 20% each tick.
			this.rotation = (this.rotation - RWCustom.Custom.PerpendicularVector(this.rotation) * 0.1f * base.firstChunk.vel.x).normalized;
			base.firstChunk.vel.x *= 0.8f;
		}
	}

	public override void PlaceInRoom(Room placeRoom)
	{
		base.PlaceInRoom(placeRoom);
		base.firstChunk.HardSetPosition(placeRoom.MiddleOfTile(this.abstractPhysicalObject.pos));
		// lastRotation is copied from the random start, so the first frame does not sweep from
		// zero.
		this.rotation = RWCustom.Custom.RNV();
		this.lastRotation = this.rotation;
	}

	public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
	{
		sLeaser.sprites = new FSprite[2];
		for (int i = 0; i < sLeaser.sprites.Length; i++)
		{
			sLeaser.sprites[i] = new FSprite("WalnutFood" + (i % 2 == 0 ? "A" : "B") + "0", true)
			{
				scale = this.size
			};
			// Multiplying by flip mirrors the sprite when flip is -1.
			sLeaser.sprites[i].scaleX = sLeaser.sprites[i].scaleX * this.flip;
		}
		this.AddToContainer(sLeaser, rCam, null);
	}

	public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
	{
		Vector2 pos = Vector2.Lerp(base.firstChunk.lastPos, base.firstChunk.pos, timeStacker);
		Vector2 rotation = Vector3.Slerp(this.lastRotation, this.rotation, timeStacker);
		this.lastDarkness = this.darkness;
		// Darkness is room darkness reduced by light exposure. The palette is reapplied only when
		// it changes.
		this.darkness = rCam.room.Darkness(pos) * (1f - rCam.room.LightSourceExposure(pos));
		if (this.darkness != this.lastDarkness)
		{
			this.ApplyPalette(sLeaser, rCam, rCam.currentPalette);
		}
		for (int i = 0; i < sLeaser.sprites.Length; i++)
		{
			sLeaser.sprites[i].x = pos.x - camPos.x;
			sLeaser.sprites[i].y = pos.y - camPos.y;
			sLeaser.sprites[i].rotation = RWCustom.Custom.VecToDeg(rotation);
			// Even sprites use A frames and odd sprites B frames. The frame is 3 - bites clamped
			// to 0..2, so 3 bites show frame 0 and both 1 and 0 bites show frame 2.
			sLeaser.sprites[i].element = Futile.atlasManager.GetElementWithName("WalnutFood" + (i % 2 == 0 ? "A" : "B") + RWCustom.Custom.IntClamp(3 - this.bites, 0, 2));
			if (i % 2 == 1)
			{
				if (this.blink > 0 && UnityEngine.Random.value < 0.5f)
				{
					sLeaser.sprites[i].color = this.blinkColor;
				}
				else
				{
					sLeaser.sprites[i].color = this.blackColor;
				}
			}
		}
		// Sprites are removed once the piece is deleted or is no longer in this camera's room.
		if (base.slatedForDeletetion || this.room != rCam.room)
		{
			sLeaser.CleanSpritesAndRemove();
		}
	}

	public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
	{
		for (int i = 0; i < sLeaser.sprites.Length; i++)
		{
			if (i % 2 == 1)
			{
				sLeaser.sprites[i].color = palette.blackColor;
			}
			else
			{
				// Even sprites blend the rolled colour toward black by darkness, so darkness 0.5
				// lands halfway. Odd sprites are plain black.
				sLeaser.sprites[i].color = Color.Lerp(color, palette.blackColor, this.darkness);
			}
		}
		// Cached so DrawSprites can restore the odd layer after a blink.
		this.blackColor = palette.blackColor;
	}

	public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
	{
		if (newContatiner == null)
		{
			newContatiner = rCam.ReturnFContainer("Midground");
		}
		for (int i = 0; i < sLeaser.sprites.Length; i++)
		{
			sLeaser.sprites[i].RemoveFromContainer();
		}
		for (int j = 0; j < sLeaser.sprites.Length; j++)
		{
			newContatiner.AddChild(sLeaser.sprites[j]);
		}
	}

	public int BitesLeft
	{
		get
		{
			return this.bites;
		}
	}

	public void BitByPlayer(Creature.Grasp grasp, bool eu)
	{
		this.bites--;
		// The last bite plays the eat sound, and earlier ones play the bite sound.
		this.room.PlaySound((this.bites == 0) ? SoundID.Slugcat_Eat_Dangle_Fruit : SoundID.Slugcat_Bite_Dangle_Fruit, base.firstChunk);
		// Moves the piece to the eater's main chunk.
		base.firstChunk.MoveFromOutsideMyUpdate(eu, grasp.grabber.mainBodyChunk.pos);
		// At zero bites the eater is credited, lets go, and the piece is destroyed.
		if (this.bites < 1)
		{
			(grasp.grabber as Player).ObjectEaten(this);
			grasp.Release();
			this.Destroy();
		}
	}

	public int FoodPoints
	{
		get
		{
			// One food point for the whole three-bite piece.
			return 1;
		}
	}

	public bool Edible
	{
		get
		{
			return true;
		}
	}

	public bool AutomaticPickUp
	{
		get
		{
			return true;
		}
	}

	public void ThrowByPlayer()
	{
	}
}

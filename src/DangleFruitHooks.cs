/*
 * Turns dangle fruit whose abstract type is DepthsFruit into a variant with its own sprites, glow,
 * stalk shape and behaviour, by wrapping the game's DangleFruit and DangleFruit.Stalk methods.
 * Each fruit wrapper asks IsDepthsFruit, and each stalk wrapper checks membership in depthsStalks;
 * anything else gets the original behaviour unchanged. Stalk_ctor is where a stalk joins
 * depthsStalks and gets rebuilt segments, so the stalk update and draw wrappers only affect stalks
 * built after OnEnable ran. For the fruit, InitiateSprites creates three sprites that
 * AddToContainer, DrawSprites and ApplyPalette all address by index: 0 and 1 are the body layers
 * and 2 is the glow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreFlora;

internal static class DangleFruitHooks
{
	/// <summary>
	/// Stalks built for depths fruit. Stalk_ctor fills it, and the stalk Update and DrawSprites
	/// wrappers read it with Contains. This class only ever adds to it.
	/// </summary>
	public static List<DangleFruit.Stalk> depthsStalks;

	/// <summary>
	/// The explosion hook sits on PhysicalObject, so it runs for every object and filters down to
	/// depths fruit itself.
	/// </summary>
	public static void OnEnable()
	{
		On.DangleFruit.Stalk.ctor += Stalk_ctor;
		On.DangleFruit.Stalk.DrawSprites += Stalk_DrawSprites;
		On.DangleFruit.Stalk.Update += Stalk_Update;
		On.DangleFruit.ctor += DangleFruit_ctor;
		On.DangleFruit.ApplyPalette += DangleFruit_ApplyPalette;
		On.DangleFruit.DrawSprites += DangleFruit_DrawSprites;
		On.DangleFruit.BitByPlayer += DangleFruit_BitByPlayer;
		On.DangleFruit.Update += DangleFruit_Update;
		On.DangleFruit.AddToContainer += DangleFruit_AddToContainer;
		On.DangleFruit.InitiateSprites += DangleFruit_InitiateSprites;
		On.PhysicalObject.HitByExplosion += PhysicalObject_HitByExplosion;
	}

	private static void PhysicalObject_HitByExplosion(On.PhysicalObject.orig_HitByExplosion orig, PhysicalObject self, float hitFac, Explosion explosion, int hitChunk)
	{
		orig(self, hitFac, explosion, hitChunk);
		// A positive hit on a depths fruit that still hangs from its stalk sets releaseCounter.
		// Stalk_Update then keeps resetting it to 2 on each later tick while it stays above zero.
		if (hitFac > 0 && self is DangleFruit fruit && fruit.stalk != null && IsDepthsFruit(fruit))
		{
			fruit.stalk.releaseCounter = 2;
		}
	}

	private static void DangleFruit_InitiateSprites(On.DangleFruit.orig_InitiateSprites orig, DangleFruit self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
	{
		// Depths fruit skip the original entirely. The array must hold exactly three sprites,
		// because the other wrappers address index 2 as the glow.
		if (IsDepthsFruit(self))
		{
			sLeaser.sprites = new FSprite[3];
			sLeaser.sprites[0] = new FSprite("DepthsFruitA0", true);
			sLeaser.sprites[1] = new FSprite("DepthsFruitB0", true);
			// Soft halo at 1.5 times scale and 17.5% alpha, drawn with the FlatLightBehindTerrain
			// shader.
			sLeaser.sprites[2] = new FSprite("Futile_White", true)
			{
				scale = 1.5f,
				alpha = 0.175f,
				shader = rCam.room.game.rainWorld.Shaders["FlatLightBehindTerrain"]
			};
			self.AddToContainer(sLeaser, rCam, null);
		}
		else
		{
			orig(self, sLeaser, rCam);
		}
	}

	private static void Stalk_Update(On.DangleFruit.Stalk.orig_Update orig, DangleFruit.Stalk self, bool eu)
	{
		// Runs before orig, so the original update sees the adjusted counter.
		if (depthsStalks.Contains(self))
		{
			// Once the fruit is held, has lost any of the five bites set in DangleFruit_ctor, or
			// has a positive counter, the counter is reset to 2 and the fruit's speed is quartered
			// every tick. After one bite, bites is 4, so this holds from then on.
			if (self.fruit != null && (self.fruit.grabbedBy.Count > 0 || self.fruit.bites < 5 || self.releaseCounter > 0))
			{
				self.releaseCounter = 2;
				self.fruit.firstChunk.vel *= 0.25f;
			}
		}
		orig(self, eu);
	}

	private static void Stalk_DrawSprites(On.DangleFruit.Stalk.orig_DrawSprites orig, DangleFruit.Stalk self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
	{
		// The original draws first, then the stalk mesh vertices are overwritten for depths
		// stalks.
		orig(self, sLeaser, rCam, timeStacker, camPos);
		if (depthsStalks.Contains(self))
		{
			Vector2 prev = self.stuckPos;
			// The mesh tapers from a 4.5 half-width at the anchor to 1.25 for every later point.
			float prevWidth = 4.5f;
			for (int i = 0; i < self.segs.GetLength(0); i++)
			{
				float width = 1.25f;
				// segs[i,1] is the last position and segs[i,0] the current one, blended by
				// timeStacker.
				Vector2 next = Vector2.Lerp(self.segs[i, 1], self.segs[i, 0], timeStacker);
				// The final segment ends at the fruit's interpolated position, so the stalk meets
				// the fruit even if the segments lag.
				if (i == self.segs.GetLength(0) - 1 && self.fruit != null)
				{
					next = Vector2.Lerp(self.fruit.firstChunk.lastPos, self.fruit.firstChunk.pos, timeStacker);
				}
				Vector2 normalized = (prev - next).normalized;
				Vector2 perpendicularVector = RWCustom.Custom.PerpendicularVector(normalized);
				if (i < self.segs.GetLength(0) - 1)
				{
					// Inner segments get their stored displacement. It is scaled by 4 when the gap
					// equals connRad and by 0 at five times connRad, so a gap of 3 × connRad gives
					// a scale of 2.
					next += (normalized * self.displacements[i].y + perpendicularVector * self.displacements[i].x) * RWCustom.Custom.LerpMap(Vector2.Distance(prev, next), self.connRad, self.connRad * 5f, 4f, 0f);
				}
				// Snaps the point to the centre of its pixel: (10.7, 3.2) becomes (10.5, 3.5).
				next = new Vector2(Mathf.Floor(next.x) + 0.5f, Mathf.Floor(next.y) + 0.5f);
				(sLeaser.sprites[0] as TriangleMesh).MoveVertice(i * 4, prev - perpendicularVector * prevWidth - camPos);
				(sLeaser.sprites[0] as TriangleMesh).MoveVertice(i * 4 + 1, prev + perpendicularVector * prevWidth - camPos);
				(sLeaser.sprites[0] as TriangleMesh).MoveVertice(i * 4 + 2, next - perpendicularVector * width - camPos);
				(sLeaser.sprites[0] as TriangleMesh).MoveVertice(i * 4 + 3, next + perpendicularVector * width - camPos);
				// Each quad's far edge becomes the next quad's near edge, which keeps the strip
				// continuous. Vertices i*4 to i*4+3 belong to segment i.
				prev = next;
				prevWidth = width;
			}
		}
	}

	private static void DangleFruit_AddToContainer(On.DangleFruit.orig_AddToContainer orig, DangleFruit self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
	{
		if (IsDepthsFruit(self))
		{
			if (newContatiner == null)
			{
				// Body sprites default to the Items container.
				newContatiner = rCam.ReturnFContainer("Items");
			}
			// All three sprites are detached first, so none stays in its old container.
			for (int i = 0; i < sLeaser.sprites.Length; i++)
			{
				sLeaser.sprites[i].RemoveFromContainer();
			}
			// Sprite 1 is added before sprite 0, so sprite 0 draws on top of it.
			newContatiner.AddChild(sLeaser.sprites[1]);
			newContatiner.AddChild(sLeaser.sprites[0]);
			// The glow always goes to the Water container, whatever newContatiner is.
			rCam.ReturnFContainer("Water").AddChild(sLeaser.sprites[2]);
		}
		else
		{
			orig(self, sLeaser, rCam, newContatiner);
		}
	}

	private static void DangleFruit_Update(On.DangleFruit.orig_Update orig, DangleFruit self, bool eu)
	{
		orig(self, eu);
		if (IsDepthsFruit(self))
		{
			// About one update in a thousand spawns a gold drip moving in a random direction at a
			// speed below 1.
			if (UnityEngine.Random.value < 0.001f)
			{
				self.room.AddObject(new EggBugEgg.LiquidDrip(self.firstChunk.pos, RWCustom.Custom.RNV() * UnityEngine.Random.value, RainWorld.SaturatedGold));
			}
			// With Watcher active, the fruit is marked un-rotted on every tick after orig has run.
			if (ModManager.Watcher)
			{
				self.convertToRot = false;
				self.AbstrConsumable.rotted = false;
			}
		}
	}

	private static void DangleFruit_BitByPlayer(On.DangleFruit.orig_BitByPlayer orig, DangleFruit self, Creature.Grasp grasp, bool eu)
	{
		orig(self, grasp, eu);
		if (IsDepthsFruit(self))
		{
			// Every bite of a depths fruit spills a gold drip.
			self.room.AddObject(new EggBugEgg.LiquidDrip(self.firstChunk.pos, RWCustom.Custom.RNV() * UnityEngine.Random.value, RainWorld.SaturatedGold));
			// If bites is below 1 after orig, the eater is stunned for 50 to 99 ticks, because the
			// int Range excludes its upper bound.
			if (self.bites < 1)
			{
				grasp.grabber.Stun(UnityEngine.Random.Range(50, 100));
			}
		}
	}

	private static void DangleFruit_DrawSprites(On.DangleFruit.orig_DrawSprites orig, DangleFruit self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
	{
		orig(self, sLeaser, rCam, timeStacker, camPos);
		if (IsDepthsFruit(self))
		{
			// Only the two body sprites are placed here. The glow is positioned afterwards from
			// sprite 0's result.
			for (int i = 0; i < 2; i++)
			{
				Vector2 pos = Vector2.Lerp(self.firstChunk.lastPos, self.firstChunk.pos, timeStacker);
				Vector2 rotation = Vector3.Slerp(self.lastRotation, self.rotation, timeStacker);
				sLeaser.sprites[i].x = pos.x - camPos.x;
				sLeaser.sprites[i].y = pos.y - camPos.y;
				sLeaser.sprites[i].rotation = RWCustom.Custom.VecToDeg(rotation);
				// Sprite 0 takes B frames and sprite 1 takes A frames. The frame number is 5 -
				// bites clamped to 0..4, so 5 bites show frame 0, 2 bites show frame 3, and 0
				// bites show frame 4.
				sLeaser.sprites[i].element = Futile.atlasManager.GetElementWithName("DepthsFruit" + (i % 2 == 0 ? "B" : "A") + RWCustom.Custom.IntClamp(5 - self.bites, 0, 4));
				if (i % 2 == 1)
				{
					// While blinking, sprite 1 switches to blinkColor on roughly half the frames.
					if (self.blink > 0 && UnityEngine.Random.value < 0.5f)
					{
						sLeaser.sprites[i].color = self.blinkColor;
					}
					else
					{
						sLeaser.sprites[i].color = self.color;
					}
				}
			}
			// The glow sits 3 pixels against sprite 0's facing: a rotation of 0 degrees places it
			// at (0, -3) from sprite 0.
			Vector2 spriteDirection = RWCustom.Custom.DegToVec(sLeaser.sprites[0].rotation) * -3f;
			sLeaser.sprites[2].x = sLeaser.sprites[0].x + spriteDirection.x;
			sLeaser.sprites[2].y = sLeaser.sprites[0].y + spriteDirection.y;
			sLeaser.sprites[2].element = Futile.atlasManager.GetElementWithName("Futile_White");
			sLeaser.sprites[2].color = RainWorld.SaturatedGold;
		}
	}

	private static void DangleFruit_ctor(On.DangleFruit.orig_ctor orig, DangleFruit self, AbstractPhysicalObject abstractPhysicalObject)
	{
		orig(self, abstractPhysicalObject);
		if (IsDepthsFruit(self))
		{
			// Stalk_Update and the sprite frames both count down from these five bites.
			self.bites = 5;
			self.buoyancy = 0.85f;
		}
	}

	private static void DangleFruit_ApplyPalette(On.DangleFruit.orig_ApplyPalette orig, DangleFruit self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
	{
		orig(self, sLeaser, rCam, palette);
		if (IsDepthsFruit(self))
		{
			// Halving darkness caps the blend: darkness 1 gives a 50/50 mix of gold and black, and
			// 0.4 gives 20% black.
			self.color = Color.Lerp(RainWorld.SaturatedGold, palette.blackColor, self.darkness / 2);
			sLeaser.sprites[1].color = self.color;
		}
	}

	private static bool IsDepthsFruit(DangleFruit fruit)
	{
		// Returns false when the fruit has no abstract object.
		return fruit.abstractPhysicalObject != null && fruit.abstractPhysicalObject.type == AbstractObjectType.DepthsFruit;
	}

	private static void Stalk_ctor(On.DangleFruit.Stalk.orig_ctor orig, DangleFruit.Stalk self, DangleFruit fruit, Room room, Vector2 fruitPos)
	{
		orig(self, fruit, room, fruitPos);
		if (fruit != null && IsDepthsFruit(fruit))
		{
			// Keeps a stalk from being listed twice.
			if (!depthsStalks.Contains(self))
			{
				depthsStalks.Add(self);
			}
			// One segment per 10 units of rope, truncated, with a minimum of one: ropeLength 95
			// gives 9 segments and ropeLength 5 gives 1.
			self.segs = new Vector2[Math.Max(1, (int)(self.ropeLength / 10f)), 3];
			for (int i = 0; i < self.segs.GetLength(0); i++)
			{
				// A single segment starts at the anchor instead of dividing 0 by 0.
				float f = i / (float)Math.Max(1, self.segs.GetLength(0) - 1);
				// Segments start evenly spaced on the straight line from anchor to fruit. Their
				// last and current positions are set equal, so the first frame does not
				// interpolate from zero.
				self.segs[i, 0] = Vector2.Lerp(self.stuckPos, fruitPos, f);
				self.segs[i, 1] = self.segs[i, 0];
			}
			// Link radius shrinks faster than ropeLength per segment: 100 over 10 segments gives
			// 100 / 10^1.1 ≈ 7.94 instead of 10.
			self.connRad = self.ropeLength / Mathf.Pow(self.segs.GetLength(0), 1.1f);
			// One zero displacement per segment, sized to match the new segs so DrawSprites can
			// index it.
			self.displacements = new Vector2[self.segs.GetLength(0)];
		}
	}
}

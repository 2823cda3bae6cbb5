/*
 * Plays rooms holding a depths fruit and an ordinary dangle fruit through the Play helpers and
 * checks what sets the depths fruit apart. The checks cover its bites and buoyancy, its tapered
 * stalk and gold glow, how it leaves its stalk, and how it feeds and stuns. They also cover
 * rotting under Watcher and the static list of depths stalks that each new game replaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreFlora;
using UnityEngine;
using Xunit;

public class DepthsFruitTests
{
	[Fact]
	public void DepthsFruitHangsWithFiveBitesOnATaperedStalkAndGlowsGoldBehind()
	{
		(Room room, DangleFruit depths, DangleFruit ordinary) = Play.FruitRoom();
		Play.Tick(room, 3);
		Assert.Equal((5, 0.85f, 3, 0.4f), (depths.bites, depths.buoyancy, ordinary.bites, ordinary.buoyancy));
		// segs.GetLength(0) is the number of stalk segments: three for the depths fruit and two
		// for the ordinary one.
		Assert.Equal((3, 2), (depths.stalk.segs.GetLength(0), ordinary.stalk.segs.GetLength(0)));
		// The third sprite, Futile_White, is the glow, which sits in the camera's Water container
		// and is tinted saturated gold.
		Assert.Equal(new[] { "DepthsFruitB0", "DepthsFruitA0", "Futile_White" }, Play.Sprites(room, depths));
		FSprite glow = Play.Leaser(room, depths).sprites[2];
		Assert.Same(room.game.cameras[0].ReturnFContainer("Water"), glow.container);
		Assert.Equal(RainWorld.SaturatedGold, glow.color);
		Assert.Equal(2, Play.Sprites(room, ordinary).Length);

		// The mesh vertices come in pairs across the stalk. The first pair is 9 apart and the last
		// 2.5 apart, so the stalk narrows toward the fruit.
		Vector2[] stalk = ((TriangleMesh)Play.Leaser(room, depths.stalk).sprites[0]).vertices;
		Assert.Equal(9f, Vector2.Distance(stalk[0], stalk[1]), 3);
		Assert.Equal(2.5f, Vector2.Distance(stalk[stalk.Length - 2], stalk[stalk.Length - 1]), 3);
		// The midpoint of the last pair sits at the centre of the fruit's pixel, its floor plus
		// 0.5 on each axis; a fruit x of 150.3 gives 150.5.
		Vector2 end = (stalk[stalk.Length - 2] + stalk[stalk.Length - 1]) / 2f;
		Assert.Equal(Mathf.Floor(depths.firstChunk.pos.x) + 0.5f, end.x, 3);
		Assert.Equal(Mathf.Floor(depths.firstChunk.pos.y) + 0.5f, end.y, 3);
	}

	[Fact]
	public void FruitJustUnderTheCeilingHangsOnOneFiniteSegment()
	{
		// Placed at (150, 110), the fruit must hang on a single segment, and the fruit and both
		// segment ends must have finite coordinates, neither NaN nor infinite.
		Room room = Play.Room(Play.Game(), Play.Placed(PlacedObjectType.DepthsFruit, 150f, 110f));
		Play.Tick(room, 3);
		DangleFruit fruit = Play.All<DangleFruit>(room).Single();
		Assert.Equal(1, fruit.stalk.segs.GetLength(0));
		Assert.All(new[] { fruit.firstChunk.pos, fruit.stalk.segs[0, 0], fruit.stalk.segs[0, 1] }, p => Assert.True(float.IsFinite(p.x) && float.IsFinite(p.y)));
	}

	[Fact]
	public void DepthsFruitLeavesItsStalkWhenHeldBittenOrBlastedWhileOrdinaryFruitStays()
	{
		// Each cause gets a fresh room. Held fruit is grabbed, bitten fruit is bitten once and
		// released, and blasted fruit gets an explosion 30 units below it.
		foreach (string cause in new[] { "held", "bitten", "blasted" })
		{
			(Room room, DangleFruit depths, DangleFruit ordinary) = Play.FruitRoom();
			Player player = Play.Player(room);
			foreach (DangleFruit fruit in new[] { depths, ordinary })
			{
				if (cause == "blasted")
				{
					room.AddObject(new Explosion(room, fruit.firstChunk.pos + new Vector2(0f, -30f), 60f));
					continue;
				}
				player.Grab(fruit);
				if (cause == "bitten")
				{
					player.BiteEdibleObject(false);
					player.grasps[0].Release();
				}
			}
			// After two ticks only the depths fruit has lost its stalk, whatever the cause.
			Play.Tick(room, 2);
			Assert.Null(depths.stalk);
			Assert.NotNull(ordinary.stalk);
		}
	}

	[Fact]
	public void DepthsFruitFeedsHalfAsMuchAndItsLastOfFiveBitesStuns()
	{
		(Room room, DangleFruit depths, DangleFruit ordinary) = Play.FruitRoom();
		Player player = Play.Player(room);
		// Bites until the fruit is slated for deletion and asserts before each bite that the
		// player is unstunned, so only the last bite can stun.
		int Eat(DangleFruit fruit)
		{
			player.Grab(fruit);
			int bites = 0;
			for (; !fruit.slatedForDeletetion; bites++)
			{
				Assert.Equal(0, player.stun);
				player.BiteEdibleObject(false);
			}
			return bites;
		}
		Assert.Equal(5, Eat(depths));
		Assert.InRange(player.stun, 50, 99);
		// The depths fruit gives two quarter points, half a pip. The ordinary fruit then adds a
		// whole pip, leaving food at 1 and quarters at 2.
		Assert.Equal((0, 2), (player.FoodInStomach, player.quarterFoodPoints));
		// The stun is cleared so that Eat's check before each bite holds for the ordinary fruit.
		player.stun = 0;
		Assert.Equal(3, Eat(ordinary));
		Assert.Equal((0, 1, 2), (player.stun, player.FoodInStomach, player.quarterFoodPoints));
	}

	[Fact]
	public void UnderWatcherDepthsFruitNeverRotsWhileOrdinaryFruitDoes()
	{
		ModManager.Watcher = true;
		(Room room, DangleFruit depths, DangleFruit ordinary) = Play.FruitRoom();
		// Puts the rain cycle one tick past its length, so one tick turns the ordinary fruit to
		// rot while the depths fruit stays whole.
		room.world.rainCycle.timer = room.world.rainCycle.cycleLength + 1;
		Play.Tick(room);
		Assert.Equal((false, false), (depths.convertToRot, depths.AbstrConsumable.rotted));
		Assert.Equal((true, true), (ordinary.convertToRot, ordinary.AbstrConsumable.rotted));
	}

	[Fact]
	public void EachNewGameStartsAnEmptyListOfDepthsStalks()
	{
		Play.FruitRoom();
		// depthsStalks is static. After the fruit room it holds the depths fruit's one stalk, and
		// Play.Game swaps in a new empty list rather than clearing the old one.
		List<DangleFruit.Stalk> before = DangleFruitHooks.depthsStalks;
		Assert.Single(before);
		Play.Game();
		Assert.NotSame(before, DangleFruitHooks.depthsStalks);
		Assert.Empty(DangleFruitHooks.depthsStalks);
	}
}

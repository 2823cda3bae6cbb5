/*
 * Tests the walnut shell and walnut piece in play. It checks that each abstract item realizes as
 * its object and that a held shell springs back from small pushes but breaks from a large push,
 * spears, explosions, blizzard frost or a running warp. Breaking marks the placed item consumed in
 * the save. Other tests cover how the shell draws, how items grab, throw and score, how debris
 * settles, how a piece is eaten and rolls, and how the warp blacklist is set up. The ModManager
 * flags set here stay set for later tests.
 */
using System.Collections.Generic;
using System.Linq;
using MoreFlora;
using UnityEngine;
using Xunit;

public class WalnutTests
{
	/// <summary>
	/// The walnut is placed first, so it is always placed index 0, which AssertBrokenOpen checks in
	/// the save.
	/// </summary>
	static (Room room, WalnutShell shell) ShellRoom(RainWorldGame game, float x = 70f, float y = 70f, params PlacedObject[] more)
	{
		Room room = Play.Room(game, more.Prepend(Play.Placed(PlacedObjectType.Walnut, x, y)).ToArray());
		return (room, Play.All<WalnutShell>(room).Single());
	}

	static void AssertBrokenOpen(Room room, WalnutShell shell)
	{
		Assert.True(shell.slatedForDeletetion);
		Assert.Equal(2, Play.All<WalnutPiece>(room).Length);
		WalnutShell.WalnutDebris[] debris = Play.All<WalnutShell.WalnutDebris>(room);
		Assert.Equal(2, debris.Count(d => d.sprite.StartsWith("WalnutHalf")));
		Assert.InRange(debris.Count(d => d.sprite.StartsWith("WalnutBit")), 3, 6);
		// Only a story session has this save state, so this check needs a story game.
		Assert.True(((StoryGameSession)room.game.session).saveState.ItemConsumed(room.world, false, room.abstractRoom.index, 0));
	}

	[Fact]
	public void AbstractItemsRealizeAsTheirObjects()
	{
		Room room = Play.Room(Play.Game());
		AbstractPhysicalObject shell = new AbstractConsumable(room.world, AbstractObjectType.WalnutShell, null, new WorldCoordinate(0, 3, 3, -1), room.game.GetNewID(), -1, -1, null);
		Assert.IsType<WalnutShell>(Play.Spawn(room, shell));
		Assert.IsType<WalnutPiece>(Play.Spawn(room, Play.Item(room, AbstractObjectType.WalnutPiece, 4, 1)));
	}

	[Fact]
	public void PushedShellIsPulledBackThenBreaksPastFifteenAndStaysBrokenInTheSave()
	{
		ProcessManager manager = new(Play.RainWorld);
		(Room room, WalnutShell shell) = ShellRoom(Play.Game(manager));
		Assert.Equal(new Vector2(70f, 70f), shell.firstChunk.pos);
		// An 8-unit push is small enough for the shell to be pulled back within 0.5 of its anchor
		// over 30 ticks.
		shell.firstChunk.pos += new Vector2(8f, 0f);
		Play.Tick(room, 30);
		Assert.InRange(Vector2.Distance(shell.firstChunk.pos, shell.attachedPos), 0f, 0.5f);
		// A 25-unit push from the anchor breaks it within one tick.
		shell.firstChunk.pos += new Vector2(25f, 0f);
		Play.Tick(room);
		AssertBrokenOpen(room, shell);
		// A new game from the same manager sees index 0 as consumed, so no shell appears.
		Assert.Empty(Play.All<WalnutShell>(Play.Room(Play.Game(manager), Play.Placed(PlacedObjectType.Walnut, 70f, 70f))));
	}

	[Fact]
	public void ShellBreaksOnSpearsBlastsFrostAndRunningWarps()
	{
		// Seeding Unity's random numbers keeps the debris count the same on every run.
		UnityEngine.Random.InitState(5);
		(Room room, WalnutShell shell) = ShellRoom(Play.Game());
		// A plain weapon does not break the shell; only the Spear hit that follows does.
		shell.HitByWeapon(new Weapon(Play.Item(room, AbstractPhysicalObject.AbstractObjectType.Spear, 1, 1)));
		Assert.False(shell.slatedForDeletetion);
		shell.HitByWeapon(new Spear(Play.Item(room, AbstractPhysicalObject.AbstractObjectType.Spear, 1, 1)));
		AssertBrokenOpen(room, shell);

		(room, shell) = ShellRoom(Play.Game());
		for (int i = 0; i < 200; i++)
		{
			// Two hundred weak direct hits do not break it; the loop below then adds real
			// explosions to the room until it breaks, within 30 ticks.
			shell.HitByExplosion(0.1f, new Explosion(room, shell.firstChunk.pos, 50f), 0);
		}
		Assert.False(shell.slatedForDeletetion);
		for (int i = 0; i < 30 && !shell.slatedForDeletetion; i++)
		{
			room.AddObject(new Explosion(room, shell.firstChunk.pos, 50f));
			Play.Tick(room);
		}
		AssertBrokenOpen(room, shell);

		ModManager.DLCShared = true;
		(room, shell) = ShellRoom(Play.Game());
		// Setting the timer to the cycle length alone does not break it within 1000 ticks; frost
		// only breaks it once the room's danger type is Blizzard.
		room.world.rainCycle.timer = room.world.rainCycle.cycleLength;
		Play.Tick(room, 1000);
		Assert.False(shell.slatedForDeletetion);
		room.roomSettings.DangerType = DLCSharedEnums.RoomRainDangerType.Blizzard;
		// Only room updates run here, with no drawing, because this can take up to 20000 ticks.
		for (int i = 0; i < 20000 && !shell.slatedForDeletetion; i++)
		{
			room.Update();
		}
		AssertBrokenOpen(room, shell);

		ModManager.Watcher = true;
		(room, shell) = ShellRoom(Play.Game(), 70f, 70f, Play.Placed(PlacedObject.Type.WarpPoint, 150f, 50f));
		Play.Tick(room, 5);
		Assert.False(shell.slatedForDeletetion);
		// A warp point with a warp sequence running breaks the shell within one tick.
		room.warpPoints[0].warpSequenceInProgress = true;
		Play.Tick(room);
		AssertBrokenOpen(room, shell);
	}

	[Fact]
	public void ShellDrawsWithPaletteDarknessAndGrowsRootsOnlyOverAWall()
	{
		(Room room, WalnutShell shell) = ShellRoom(Play.Game());
		room.darkness = 0.5f;
		Play.Tick(room, 2);
		Assert.Equal(new[] { "WalnutShell0", "WalnutShell1" }, Play.Sprites(room, shell));
		// At darkness 0.5 the first sprite is halfway between the shell colour and black.
		Assert.Equal(Color.Lerp(shell.color, shell.blackColor, 0.5f), Play.Leaser(room, shell).sprites[0].color);
		Assert.Single(Play.All<WalnutShell.WalnutRoots>(room));
		(Room skyRoom, _) = ShellRoom(Play.Game(), 150f, 50f);
		Play.Tick(skyRoom, 2);
		Assert.Empty(Play.All<WalnutShell.WalnutRoots>(skyRoom));
	}

	[Fact]
	public void ItemsGrabThrowAndScoreAsTheirFisobPropertiesSay()
	{
		(Room room, WalnutShell shell) = ShellRoom(Play.Game(), 70f, 70f, Play.Placed(PlacedObjectType.DepthsFruit, 150f, 90f), Play.Placed(PlacedObject.Type.DangleFruit, 50f, 90f));
		DangleFruit[] fruit = Play.All<DangleFruit>(room);
		Player player = Play.Player(room);
		Scavenger scavenger = new(Play.Item(room, AbstractPhysicalObject.AbstractObjectType.Creature, 2, 1));
		string Properties(PhysicalObject item) =>
			$"{player.Grabability(item)} {player.IsObjectThrowable(item)} {scavenger.CollectScore(item)} {scavenger.WeaponScore(item, true)} {scavenger.WeaponScore(item, false)}";
		Assert.Equal("CantGrab True 0 0 0", Properties(shell));
		Assert.False(player.Grab(shell));
		Assert.Equal("OneHand True 0 0 0", Properties(Play.Spawn(room, Play.Item(room, AbstractObjectType.WalnutPiece, 4, 1))));
		Assert.Equal("OneHand True 0 0 0", Properties(fruit.Single(f => f.abstractPhysicalObject.type == AbstractObjectType.DepthsFruit)));
		// Only the game's own dangle fruit is BigOneHand, unthrowable and worth scavenger score;
		// the plug-in's items give 0.
		Assert.Equal("BigOneHand False 1 1 1", Properties(fruit.Single(f => f.abstractPhysicalObject.type != AbstractObjectType.DepthsFruit)));
	}

	[Fact]
	public void DebrisBouncesOffTheFloorAndIsRemovedOnceAtRest()
	{
		Room room = Play.Room(Play.Game());
		// Starting at y 45 and moving down at 30 per tick, the debris reaches the floor in one
		// tick and must bounce upward.
		WalnutShell.WalnutDebris debris = new(new Vector2(150f, 45f), new Vector2(0f, -30f), new Color(), 1f, 1, "WalnutBitA", 0f);
		room.AddObject(debris);
		Play.Tick(room);
		Assert.True(debris.vel.y > 0f);
		Play.Tick(room, 500);
		Assert.DoesNotContain(debris, room.updateList);
	}

	[Fact]
	public void PieceIsEatenInThreeBitesForOneFoodPoint()
	{
		Room room = Play.Room(Play.Game());
		WalnutPiece piece = (WalnutPiece)Play.Spawn(room, Play.Item(room, AbstractObjectType.WalnutPiece, 5, 1));
		Player player = Play.Player(room);
		Assert.True(player.Grab(piece));
		List<string> drawn = new();
		for (int bite = 0; bite < 3; bite++)
		{
			Play.Tick(room);
			drawn.Add(string.Join("/", Play.Sprites(room, piece)));
			player.BiteEdibleObject(false);
		}
		// The sprite suffix counts bites taken, 0 to 2; after the third bite the piece is gone and
		// gives one food point.
		Assert.Equal(new[] { "WalnutFoodA0/WalnutFoodB0", "WalnutFoodA1/WalnutFoodB1", "WalnutFoodA2/WalnutFoodB2" }, drawn);
		Assert.Equal((1, true), (player.FoodInStomach, piece.slatedForDeletetion));
		Assert.Empty(player.grasps);
	}

	[Fact]
	public void PieceRollsOnTheGroundAndFollowsTheMouseOnlyWithDevToolsAndB()
	{
		Room room = Play.Room(Play.Game());
		WalnutPiece piece = (WalnutPiece)Play.Spawn(room, Play.Item(room, AbstractObjectType.WalnutPiece, 4, 1));
		Play.Tick(room, 5);
		Vector2 rotation = piece.rotation;
		piece.firstChunk.vel.x = 4f;
		Play.Tick(room);
		Assert.NotEqual(rotation, piece.rotation);
		// The piece sits at tile x 4 (x 90), so following the mouse at x 20 gives a negative
		// velocity.
		Futile.mousePosition = new Vector3(20f, 30f, 0f);
		piece.firstChunk.vel = Vector2.zero;
		room.game.devToolsActive = true;
		Play.Tick(room);
		Input.keysHeld.Add("b");
		try
		{
			room.game.devToolsActive = false;
			Play.Tick(room);
			// Holding B without dev tools leaves the piece still.
			Assert.Equal(0f, piece.firstChunk.vel.x);
			room.game.devToolsActive = true;
			Play.Tick(room);
			Assert.True(piece.firstChunk.vel.x < 0f);
		}
		finally
		{
			// Held keys are shared input state, so "b" is removed even if an assertion fails.
			Input.keysHeld.Remove("b");
		}
	}

	[Fact]
	public void WarpPointsBlacklistTheShellOnceAfterTheModsInitializeTwice()
	{
		ModManager.Watcher = true;
		Play.RainWorld.OnModsInit();
		Play.RainWorld.OnModsInit();
		Room room = Play.Room(Play.Game(), Play.Placed(PlacedObject.Type.WarpPoint, 150f, 50f));
		// After two initialisations the blacklist holds WalnutShell exactly once.
		Assert.Single(room.warpPoints[0].blackListedObjectTypes, AbstractObjectType.WalnutShell);
	}
}

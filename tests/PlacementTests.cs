/*
 * Tests how the plug-in's walnuts and depths fruit enter the game. It covers where the dev tools
 * objects page places new ones, which placed items spawn when a room is first realized, how saved
 * item strings load back, and how sandbox icons spawn, look and unlock. It also checks where a
 * shell icon may be dropped. Each test builds its own game and room through Play, and all of them
 * share one loaded process, so they run one after another.
 */
using System;
using System.IO;
using System.Linq;
using ArenaBehaviors;
using DevInterface;
using MoreFlora;
using RWCustom;
using UnityEngine;
using Xunit;

public class PlacementTests
{
	[Fact]
	public void ObjectsPagePlacesNewItemsNearTheMouseWithConsumableRepresentations()
	{
		Room room = Play.Room(Play.Game());
		room.game.cameras[0].pos = new Vector2(100f, 50f);
		ObjectsPage page = new(new DevUI(room) { mousePos = new Vector2(300f, 200f) });
		foreach (PlacedObject.Type type in new[] { PlacedObjectType.Walnut, PlacedObjectType.DepthsFruit })
		{
			page.CreateObjRep(type, null);
			PlacedObject placed = room.roomSettings.placedObjects.Last();
			Assert.Equal(type, placed.type);
			Assert.IsType<PlacedObject.ConsumableObjectData>(placed.data);
			// Expected spot for the plug-in's types is camera plus a point a quarter of the way
			// from the mouse toward (-683, 384): (300, 200) + 0.25 * (-983, 184) = (54.25, 246),
			// plus (100, 50) gives (154.25, 296); 0.21 of slack allows for rounding in the
			// placement.
			Assert.InRange(Vector2.Distance(placed.pos, new Vector2(100f, 50f) + Vector2.Lerp(new Vector2(300f, 200f), new Vector2(-683f, 384f), 0.25f)), 0f, 0.21f);
			Assert.Equal(type + "_Rep", Assert.IsType<ConsumableRepresentation>(page.tempNodes.Last()).IDstring);
			// The new representation must be both the last temporary node and the last drawn
			// subnode, so it shows up and is tracked at once.
			Assert.Same(page.tempNodes.Last(), page.subNodes.Last());
			Assert.Equal(ObjectsPage.DevObjectCategories.Consumable, page.DevObjectGetCategoryFromPlacedType(type));
		}
		// A game type is placed exactly at camera plus mouse, (100, 50) + (300, 200) = (400, 250),
		// unlike the offset used for the plug-in's types.
		page.CreateObjRep(PlacedObject.Type.DangleFruit, null);
		Assert.Equal(new Vector2(400f, 250f), room.roomSettings.placedObjects.Last().pos);
		// Three creations leave exactly three temporary nodes, so the page added one per call and
		// none extra.
		Assert.Equal(3, page.tempNodes.Count);
		Assert.Equal(ObjectsPage.DevObjectCategories.Unsorted, page.DevObjectGetCategoryFromPlacedType(PlacedObject.Type.WarpPoint));
	}

	[Fact]
	public void FirstRealizationSpawnsPlacedItemsSkippingConsumedAndWarpedOnes()
	{
		ProcessManager manager = new(Play.RainWorld);
		// Placed index 1 is reported consumed before the game exists, so it must not spawn.
		manager.saveState.ReportConsumedItem(0, 1);
		RainWorldGame game = Play.Game(manager);
		AbstractRoom abstractRoom = new(game.world, "MF_SPAWN", Play.Layout);
		// Index order matters: items are matched to the save and to existing entities by
		// "MF_SPAWN:<index>".
		abstractRoom.roomSettings.placedObjects.AddRange(new[]
		{
			Play.Placed(PlacedObjectType.Walnut, 70f, 70f),
			Play.Placed(PlacedObjectType.Walnut, 150f, 50f),
			Play.Placed(PlacedObjectType.DepthsFruit, 150f, 90f),
			Play.Placed(PlacedObjectType.Walnut, 110f, 70f),
			new PlacedObject(PlacedObjectType.Walnut, null) { pos = new Vector2(90f, 50f), active = false, deactivatedByWarpFilter = true },
			new PlacedObject(PlacedObjectType.Walnut, null) { pos = new Vector2(130f, 50f), active = false },
		});
		// This piece already carries origin "MF_SPAWN:3", so placed index 3 must not spawn a
		// second item.
		abstractRoom.AddEntity(new AbstractPhysicalObject(game.world, AbstractObjectType.WalnutPiece, null, new WorldCoordinate(0, 5, 3, -1), game.GetNewID()) { placedObjectOrigin = "MF_SPAWN:3" });
		// Only AbstractConsumable entities are listed, which leaves out the WalnutPiece added
		// above.
		string[] Spawned() => abstractRoom.entities.OfType<AbstractConsumable>().Select(e => $"{e.GetType().Name} {e.type} {e.placedObjectOrigin}").ToArray();
		abstractRoom.RealizeRoom(game.world, game);
		// Index 4 spawns although it is inactive, because it was turned off by the warp filter;
		// index 5, inactive without that flag, does not.
		string[] spawned = { "AbstractConsumable WalnutShell MF_SPAWN:0", "AbstractDangleFruit DepthsFruit MF_SPAWN:2", "AbstractConsumable WalnutShell MF_SPAWN:4" };
		Assert.Equal(spawned, Spawned());
		Assert.False(abstractRoom.roomSettings.placedObjects[4].active);
		// Realizing the room a second time must add nothing, so the list stays the same.
		abstractRoom.RealizeRoom(game.world, game);
		Assert.Equal(spawned, Spawned());

		ProcessManager arena = new(Play.RainWorld) { sandbox = true };
		arena.saveState.ReportConsumedItem(0, 0);
		// In a sandbox game, index 0 still spawns after being reported consumed, while the
		// warp-filtered walnut next to a warp point does not.
		Room warpRoom = Play.Room(Play.Game(arena), abstractRoom.roomSettings.placedObjects[0], abstractRoom.roomSettings.placedObjects[4], Play.Placed(PlacedObject.Type.WarpPoint, 150f, 50f));
		Assert.Equal(0, Assert.Single(warpRoom.abstractRoom.entities.OfType<AbstractConsumable>()).placedObjectIndex);
	}

	[Fact]
	public void SavedItemsLoadBackWithTheirFieldsAndRippleLayer()
	{
		World world = Play.Game().world;
		WorldCoordinate pos = new(0, 3, 4, -1);
		AbstractPhysicalObject[] saved =
		{
			new AbstractConsumable(world, AbstractObjectType.WalnutShell, null, pos, new EntityID(-1, 7), 0, 2, null) { rippleLayer = 1, unrecognizedAttributes = new[] { "a", "b" } },
			new DangleFruit.AbstractDangleFruit(world, null, pos, new EntityID(-1, 8), 0, 3, true, null) { type = AbstractObjectType.DepthsFruit, rippleLayer = 2 },
			new DangleFruit.AbstractDangleFruit(world, null, pos, new EntityID(-1, 9), 0, 4, false, null) { type = AbstractObjectType.DepthsFruit, unrecognizedAttributes = new[] { "c" } },
			new AbstractPhysicalObject(world, AbstractObjectType.WalnutPiece, null, pos, new EntityID(-1, 10)) { rippleLayer = 3, unrecognizedAttributes = new[] { "d" } },
		};
		foreach (AbstractPhysicalObject item in saved)
		{
			AbstractPhysicalObject loaded = SaveState.AbstractPhysicalObjectFromString(world, item.ToString());
			// Comparing both type and string shows the reload kept the subclass and every field,
			// including ripple layer and unrecognized attributes.
			Assert.Equal((item.GetType(), item.ToString()), (loaded.GetType(), loaded.ToString()));
		}
	}

	[Fact]
	public void UnreadableAndOtherStringsGoToTheGameParserAndOnlyOurPlacedItemsAreConsumable()
	{
		World world = Play.Game().world;
		TextWriter console = Console.Error;
		StringWriter warnings = new();
		// Standard error is swapped for a buffer to catch the parse warning, and it is put back in
		// finally so later tests write to the real stream.
		Console.SetError(warnings);
		AbstractPhysicalObject unreadable;
		try
		{
			// The field that holds "zero" expects a number, which makes the plug-in's parser fail.
			unreadable = SaveState.AbstractPhysicalObjectFromString(world, "ID.-1.7<oA>WalnutShell<oA>0.3.4.-1<oA>zero<oA>2");
		}
		finally
		{
			Console.SetError(console);
		}
		Assert.StartsWith("MoreFlora: [EXCEPTION] AbstractPhysicalObjectFromString:", warnings.ToString());
		// After a failure the game's own parser still yields a plain item of the right type.
		Assert.Equal((typeof(AbstractPhysicalObject), "WalnutShell"), (unreadable.GetType(), unreadable.type.value));
		AbstractPhysicalObject spear = SaveState.AbstractPhysicalObjectFromString(world, "ID.-1.8<oA>Spear<oA>0.1.1.-1");
		Assert.Equal((typeof(AbstractPhysicalObject), "Spear"), (spear.GetType(), spear.type.value));
		AbstractPhysicalObject.AbstractObjectType[] types = { AbstractObjectType.WalnutShell, AbstractObjectType.DepthsFruit, AbstractObjectType.WalnutPiece, AbstractPhysicalObject.AbstractObjectType.DangleFruit, AbstractPhysicalObject.AbstractObjectType.Spear };
		// The shell, both dangle fruits and the game's fruit count as consumable; the piece and
		// the spear do not.
		Assert.Equal(new[] { true, true, false, true, false }, types.Select(AbstractConsumable.IsTypeConsumable));
	}

	[Fact]
	public void SandboxSpawnsEachItemThroughItsFisobWithItsIconAndUnlock()
	{
		Room room = Play.Room(Play.Game(new ProcessManager(Play.RainWorld) { sandbox = true }));
		foreach ((AbstractPhysicalObject.AbstractObjectType type, float x) in new[] { (AbstractObjectType.WalnutShell, 73f), (AbstractObjectType.WalnutPiece, 113f), (AbstractObjectType.DepthsFruit, 153f) })
		{
			((SandboxGameSession)room.game.session).SpawnEntity(new SandboxEditor.PlacedIconData { pos = new Vector2(x, 75f), data = new IconSymbol.IconSymbolData { itemType = type }, ID = room.game.GetNewID() });
		}
		Play.Tick(room, 10);
		// Icon positions snap to the centre of their 20-wide tile: 73 and 75 fall in tile 3, whose
		// centre is 3 * 20 + 10 = 70.
		Assert.Equal(new Vector2(70f, 70f), Play.All<WalnutShell>(room).Single().attachedPos);
		Assert.Single(Play.All<WalnutPiece>(room));
		Assert.Equal(AbstractObjectType.DepthsFruit, Assert.IsType<DangleFruit.AbstractDangleFruit>(Play.All<DangleFruit>(room).Single().abstractPhysicalObject).type);

		Assert.Equal(("WalnutShellIcon", Custom.HSL2RGB(29f / 360f, 0.65f, 0.39f)), (ItemSymbol.SpriteNameForItem(AbstractObjectType.WalnutShell, 0), ItemSymbol.ColorForItem(AbstractObjectType.WalnutShell, 0)));
		Assert.Equal(("WalnutPieceIcon", Custom.HSL2RGB(1 / 7.5f, 0.39f, 0.8f)), (ItemSymbol.SpriteNameForItem(AbstractObjectType.WalnutPiece, 0), ItemSymbol.ColorForItem(AbstractObjectType.WalnutPiece, 0)));
		Assert.Equal(("DepthsFruitIcon", RainWorld.SaturatedGold), (ItemSymbol.SpriteNameForItem(AbstractObjectType.DepthsFruit, 0), ItemSymbol.ColorForItem(AbstractObjectType.DepthsFruit, 0)));
		foreach (string unlock in new[] { "WalnutSandbox", "DepthsFruitSandbox" })
		{
			Assert.Contains(unlock, MultiplayerUnlocks.SandboxUnlockID.values);
			// Each unlock must be a registered ID and also be listed among the item unlocks.
			Assert.Contains(new MultiplayerUnlocks.SandboxUnlockID(unlock), MultiplayerUnlocks.ItemUnlockList);
		}
	}

	[Fact]
	public void ShellIconsNeedEveryTileAroundClearWhileOtherIconsOnlyTheirOwn()
	{
		Room room = Play.Room(Play.Game());
		// These tiles lie on row 3 in columns 3, 1 and 0; column 0 is solid wall, so column 1
		// borders it.
		Vector2[] tiles = { new(70f, 70f), new(30f, 70f), new(10f, 70f) };
		bool[] Allowed(AbstractPhysicalObject.AbstractObjectType type) =>
			tiles.Select(new SandboxEditor.StayOutOfTerrainIcon(room, new IconSymbol.IconSymbolData { itemType = type }).AllowedTile).ToArray();
		// A shell needs its neighbours clear too, so (30, 70) next to the wall fails, while a
		// spear only needs its own open tile.
		Assert.Equal(new[] { true, false, false }, Allowed(AbstractObjectType.WalnutShell));
		Assert.Equal(new[] { true, true, false }, Allowed(AbstractPhysicalObject.AbstractObjectType.Spear));
	}
}

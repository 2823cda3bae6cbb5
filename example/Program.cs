// The start: does the host's part, loading the plug-in as BepInEx does into the game stand-in, then plays a
// story room holding a walnut and a depths fruit and prints what is in it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using MoreFlora;
using UnityEngine;

public static class Host
{
	// Enables the mod folder (the one holding modinfo.json), starts the plug-in in MoreFlora.dll and runs
	// the game's mods-init.
	public static RainWorld Load()
	{
		string folder = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(folder, "modinfo.json")))
		{
			folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
		}
		ModManager.LoadMod(folder);
		Chainloader.LoadPlugin(Assembly.Load("MoreFlora"));
		RainWorld rainWorld = new();
		rainWorld.OnModsInit();
		return rainWorld;
	}

	// Builds a room from its layout and placed objects, realizes it and points the camera at it.
	public static Room Realize(RainWorldGame game, string[] layout, params PlacedObject[] placed)
	{
		AbstractRoom abstractRoom = new(game.world, "MF_ROOM", layout);
		abstractRoom.roomSettings.placedObjects.AddRange(placed);
		abstractRoom.RealizeRoom(game.world, game);
		game.cameras[0].MoveCamera(abstractRoom.realizedRoom);
		return abstractRoom.realizedRoom;
	}

	static void Main()
	{
		ModManager.MMF = ModManager.DLCShared = ModManager.Watcher = true;
		RainWorldGame game = new(new ProcessManager(Load()));
		Room room = Realize(game, new[]
		{
			"############",
			"#..........#",
			"#.------...#",
			"#.------...#",
			"#.------...#",
			"#..........#",
			"#..........#",
			"############",
		},
		new PlacedObject(PlacedObjectType.Walnut, null) { pos = new Vector2(90f, 90f) },
		new PlacedObject(PlacedObjectType.DepthsFruit, null) { pos = new Vector2(190f, 110f) });
		for (int tick = 0; tick < 40; tick++)
		{
			room.Update();
			game.cameras[0].DrawUpdate(1f);
		}
		foreach (RoomCamera.SpriteLeaser sLeaser in game.cameras[0].spriteLeasers)
		{
			string drawn = sLeaser.drawableObject switch
			{
				PhysicalObject obj => $"{obj.GetType().Name} {obj.abstractPhysicalObject.type} at {obj.firstChunk.pos}",
				DangleFruit.Stalk stalk => $"Stalk from {stalk.stuckPos}" + (stalk.fruit != null ? " holding its fruit" : ""),
				CosmeticSprite sprite => $"{sprite.GetType().Name} at {sprite.pos}",
				IDrawable other => other.GetType().Name,
			};
			Console.WriteLine(drawn + ": " + string.Join(" ", sLeaser.sprites.Select(s => s.element.name)));
		}
	}
}

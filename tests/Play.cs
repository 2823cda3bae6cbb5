// What the tests share: the plug-in loaded once for the run as the host loads it, and rooms to play in.
using System.Linq;
using MoreFlora;
using UnityEngine;
using Xunit;

// The tests share one process's hooks and enum values.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	public static readonly RainWorld RainWorld = Host.Load();

	// Rows from the top: '#' solid, '-' open with a wall behind, '.' open to the sky. Tiles are 20 wide.
	public static readonly string[] Layout =
	{
		"##########",
		"#........#",
		"#.----...#",
		"#.----...#",
		"#........#",
		"#........#",
		"##########",
	};

	public static RainWorldGame Game(ProcessManager manager = null) => new(manager ?? new ProcessManager(RainWorld));
	public static Room Room(RainWorldGame game, params PlacedObject[] placed) => Host.Realize(game, Layout, placed);
	public static PlacedObject Placed(PlacedObject.Type type, float x, float y) => new(type, null) { pos = new Vector2(x, y) };

	public static AbstractPhysicalObject Item(Room room, AbstractPhysicalObject.AbstractObjectType type, int x, int y) =>
		new(room.world, type, null, new WorldCoordinate(room.abstractRoom.index, x, y, -1), room.game.GetNewID());
	public static PhysicalObject Spawn(Room room, AbstractPhysicalObject item)
	{
		room.abstractRoom.AddEntity(item);
		item.RealizeInRoom();
		return item.realizedObject;
	}
	public static Player Player(Room room)
	{
		Player player = new(Item(room, AbstractPhysicalObject.AbstractObjectType.Creature, 4, 1));
		player.PlaceInRoom(room);
		return player;
	}

	// A story room with a depths fruit and an ordinary dangle fruit, each hanging 30 below the ceiling.
	public static (Room room, DangleFruit depths, DangleFruit ordinary) FruitRoom()
	{
		Room room = Room(Game(), Placed(PlacedObjectType.DepthsFruit, 150f, 90f), Placed(PlacedObject.Type.DangleFruit, 50f, 90f));
		DangleFruit[] fruit = All<DangleFruit>(room);
		return (room, fruit.Single(f => f.abstractPhysicalObject.type == AbstractObjectType.DepthsFruit), fruit.Single(f => f.abstractPhysicalObject.type == AbstractPhysicalObject.AbstractObjectType.DangleFruit));
	}

	public static void Tick(Room room, int ticks = 1)
	{
		for (int i = 0; i < ticks; i++)
		{
			room.Update();
			room.game.cameras[0].DrawUpdate(1f);
		}
	}
	public static T[] All<T>(Room room) => room.updateList.Where(o => !o.slatedForDeletetion).OfType<T>().ToArray();
	public static RoomCamera.SpriteLeaser Leaser(Room room, IDrawable drawn) => room.game.cameras[0].spriteLeasers.Single(s => s.drawableObject == drawn);
	public static string[] Sprites(Room room, IDrawable drawn) => Leaser(room, drawn).sprites.Select(s => s.element.name).ToArray();
}

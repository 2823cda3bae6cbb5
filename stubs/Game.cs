// Stand-in for the game's core: extensible enums, mods, the game and its sessions, the story save, the world,
// rooms that hold tiles and placed objects, and the camera that draws them through sprite leasers.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using RWCustom;
using UnityEngine;

public abstract class ExtEnumBase
{
	public readonly string value;
	protected ExtEnumBase(string value) => this.value = value;
	public override string ToString() => value;
	public override bool Equals(object obj) => obj is ExtEnumBase other && other.GetType() == GetType() && other.value == value;
	public override int GetHashCode() => value.GetHashCode();
	public static bool operator ==(ExtEnumBase a, ExtEnumBase b) => a is null ? b is null : a.Equals(b);
	public static bool operator !=(ExtEnumBase a, ExtEnumBase b) => !(a == b);
}

// Values compare by name; registering puts the name in the type's list of values.
public class ExtEnum<T> : ExtEnumBase where T : ExtEnum<T>
{
	public static readonly List<string> values = new();
	public ExtEnum(string value, bool register) : base(value)
	{
		if (register && !values.Contains(value))
		{
			values.Add(value);
		}
	}
	public void Unregister() => values.Remove(value);
}

public enum SoundID { Seed_Cob_Open, Snail_Warning_Click, Slugcat_Bite_Dangle_Fruit, Slugcat_Eat_Dangle_Fruit }

public class RainWorld : MonoBehaviour
{
	public static readonly Color SaturatedGold = new(1f, 0.86f, 0f);
	/// <summary>
	/// Only these two shaders exist in this stub, so looking up any other name throws. The game
	/// loads many more shaders into this dictionary at startup.
	/// </summary>
	public readonly Dictionary<string, FShader> Shaders = new[] { "FlatLightBehindTerrain", "JaggedCircle" }.ToDictionary(n => n, n => new FShader { name = n });
	public void OnModsInit() => On.RainWorld._OnModsInit.Call(this);
	public void OnModsDisabled(ModManager.Mod[] newlyDisabledMods) => On.RainWorld._OnModsDisabled.Call(this, newlyDisabledMods);
	internal void orig_OnModsDisabled(ModManager.Mod[] newlyDisabledMods) => ModManager.ActiveMods.RemoveAll(newlyDisabledMods.Contains);
}

public static class ModManager
{
	public static bool MMF, DLCShared, Watcher;
	public static readonly List<Mod> ActiveMods = new();

	public class Mod
	{
		public string id, path;
	}

	// Enables the mod in a folder, named by the id in its modinfo.json.
	public static void LoadMod(string path) =>
		ActiveMods.Add(new Mod { id = Regex.Match(File.ReadAllText(Path.Combine(path, "modinfo.json")), "\"id\"\\s*:\\s*\"([^\"]*)\"").Groups[1].Value, path = path });
}

public static class AssetManager
{
	// The file in the last enabled mod that has it, as later mods override earlier ones.
	public static string ResolveFilePath(string path) => ModManager.ActiveMods.Select(mod => Path.Combine(mod.path, path)).LastOrDefault(File.Exists) ?? path;
}

public class ProcessManager
{
	public readonly RainWorld rainWorld;
	// The save that story games play on, kept from one game to the next; sandbox starts arena games instead.
	public readonly SaveState saveState = new();
	public bool sandbox;
	public ProcessManager(RainWorld rainWorld) => this.rainWorld = rainWorld;
}

public class RainWorldGame
{
	public ProcessManager manager;
	public RainWorld rainWorld;
	public GameSession session;
	public World world;
	public RoomCamera[] cameras;
	public bool devToolsActive;
	int nextIssuedId;

	public RainWorldGame(ProcessManager manager) => On.RainWorldGame._ctor.Call(this, manager);
	internal void orig_ctor(ProcessManager manager)
	{
		this.manager = manager;
		rainWorld = manager.rainWorld;
		session = manager.sandbox ? new SandboxGameSession(this) : new StoryGameSession(this, manager.saveState);
		world = new World(this);
		cameras = new[] { new RoomCamera(this) };
	}
	public EntityID GetNewID() => new(-1, nextIssuedId++);
}

public class GameSession
{
	public readonly RainWorldGame game;
	public GameSession(RainWorldGame game) => this.game = game;
}

public class StoryGameSession : GameSession
{
	public readonly SaveState saveState;
	public StoryGameSession(RainWorldGame game, SaveState saveState) : base(game) => this.saveState = saveState;
}

public class ArenaGameSession : GameSession
{
	public ArenaGameSession(RainWorldGame game) : base(game) { }
}

public class SandboxGameSession : ArenaGameSession
{
	public SandboxGameSession(RainWorldGame game) : base(game) { }
	public void SpawnEntity(ArenaBehaviors.SandboxEditor.PlacedIconData placedIconData) => On.SandboxGameSession._SpawnEntity.Call(this, placedIconData);
	// An item the game knows is put in the arena room at its icon as a plain object.
	internal void orig_SpawnEntity(ArenaBehaviors.SandboxEditor.PlacedIconData placedIconData)
	{
		Room room = game.cameras[0].room;
		AbstractPhysicalObject obj = new(game.world, placedIconData.data.itemType, null, room.GetWorldCoordinate(placedIconData.pos), placedIconData.ID);
		room.abstractRoom.AddEntity(obj);
		obj.RealizeInRoom();
	}
}

public class SaveState
{
	// Placed items taken in this save, by room index and placed object index.
	readonly HashSet<(int, int)> consumedItems = new();
	/// <summary>
	/// A reported item stays consumed for the rest of the save in this stub. The game also takes a
	/// number of cycles to wait, and the item comes back once they pass.
	/// </summary>
	public void ReportConsumedItem(int originRoom, int placedObjectIndex) => consumedItems.Add((originRoom, placedObjectIndex));
	/// <summary>
	/// The world and karmaFlower arguments are ignored in this stub. Consumed items sit in one set
	/// for the whole save and match on room index and placed index alone. The game keeps this
	/// record per region of the world.
	/// </summary>
	public bool ItemConsumed(World world, bool karmaFlower, int originRoom, int placedObjectIndex) => consumedItems.Contains((originRoom, placedObjectIndex));

	public static AbstractPhysicalObject AbstractPhysicalObjectFromString(World world, string objString) => On.SaveState._AbstractPhysicalObjectFromString.Call(world, objString);
	internal static AbstractPhysicalObject orig_AbstractPhysicalObjectFromString(World world, string objString)
	{
		string[] fields = Regex.Split(objString, "<oA>");
		return new AbstractPhysicalObject(world, new(fields[1], false), null, WorldCoordinate.FromString(fields[2]), EntityID.FromString(fields[0]))
		{
			unrecognizedAttributes = SaveUtils.PopulateUnrecognizedStringAttrs(fields, 3)
		};
	}
}

public static class SaveUtils
{
	// The fields from start on that the parser did not read, kept to be written back.
	public static string[] PopulateUnrecognizedStringAttrs(string[] fields, int start) => fields.Length > start ? fields.Skip(start).ToArray() : null;
}

public struct EntityID
{
	public int spawner, number;
	public EntityID(int spawner, int number) { this.spawner = spawner; this.number = number; }
	public int RandomSeed => number * 1000 + spawner;
	public static EntityID FromString(string s)
	{
		string[] parts = s.Split('.');
		return new EntityID(int.Parse(parts[1]), int.Parse(parts[2]));
	}
	public override string ToString() => "ID." + spawner + "." + number;
}

public struct WorldCoordinate
{
	public int room, x, y, abstractNode;
	public WorldCoordinate(int room, int x, int y, int abstractNode) { this.room = room; this.x = x; this.y = y; this.abstractNode = abstractNode; }
	public string SaveToString() => room + "." + x + "." + y + "." + abstractNode;
	public static WorldCoordinate FromString(string s)
	{
		int[] parts = s.Split('.').Select(int.Parse).ToArray();
		return new WorldCoordinate(parts[0], parts[1], parts[2], parts[3]);
	}
}

public class World
{
	public readonly RainWorldGame game;
	public readonly RainCycle rainCycle = new();
	public readonly List<AbstractRoom> abstractRooms = new();
	public World(RainWorldGame game) => this.game = game;
}

public class RainCycle
{
	/// <summary>
	/// Both values are fixed in this stub and the timer never moves. In the game each cycle gets
	/// its own length, and the timer counts up while the game runs.
	/// </summary>
	public int cycleLength = 24000, timer;
}

public class AbstractRoom
{
	public readonly string name;
	public readonly int index;
	// The room's geometry: rows from the top, '#' solid, '-' open with a wall behind, '.' open to the sky.
	public readonly string[] layout;
	public readonly RoomSettings roomSettings = new();
	public readonly List<AbstractPhysicalObject> entities = new();
	public bool firstTimeRealized = true;
	public Room realizedRoom;

	public AbstractRoom(World world, string name, string[] layout)
	{
		this.name = name;
		this.layout = layout;
		index = world.abstractRooms.Count;
		world.abstractRooms.Add(this);
	}
	public void AddEntity(AbstractPhysicalObject entity) => entities.Add(entity);
	public void RealizeRoom(World world, RainWorldGame game)
	{
		realizedRoom = new Room(game, world, this);
		realizedRoom.Loaded();
	}
}

public class RoomSettings
{
	public readonly List<PlacedObject> placedObjects = new();
	public DLCSharedEnums.RoomRainDangerType DangerType;
}

public static class DLCSharedEnums
{
	public enum RoomRainDangerType { Rain, Blizzard }
}

public class PlacedObject
{
	public class Type : ExtEnum<Type>
	{
		public Type(string value, bool register = false) : base(value, register) { }
		public static readonly Type DangleFruit = new("DangleFruit", true), WarpPoint = new("WarpPoint", true);
	}

	public class Data
	{
		public readonly PlacedObject owner;
		public Data(PlacedObject owner) => this.owner = owner;
	}

	public class ConsumableObjectData : Data
	{
		public ConsumableObjectData(PlacedObject owner) : base(owner) { }
	}

	public Type type;
	public Data data;
	public Vector2 pos;
	public bool active = true, deactivatedByWarpFilter;

	public PlacedObject(Type type, Data data)
	{
		this.type = type;
		this.data = data;
		if (data == null)
		{
			GenerateEmptyData();
		}
	}
	public void GenerateEmptyData() => On.PlacedObject._GenerateEmptyData.Call(this);
	internal void orig_GenerateEmptyData()
	{
		if (type == Type.DangleFruit)
		{
			data = new ConsumableObjectData(this);
		}
	}
}

public class Room
{
	public class Tile
	{
		public bool Solid, wallbehind;
	}
	static readonly Tile outside = new() { Solid = true };

	public readonly RainWorldGame game;
	public readonly World world;
	public readonly AbstractRoom abstractRoom;
	public readonly RoomSettings roomSettings;
	public readonly Tile[,] Tiles;
	public readonly List<UpdatableAndDeletable> updateList = new();
	public readonly List<Watcher.WarpPoint> warpPoints = new();
	public float gravity = 1f, darkness, waterLevel = -1f;

	public Room(RainWorldGame game, World world, AbstractRoom abstractRoom)
	{
		this.game = game;
		this.world = world;
		this.abstractRoom = abstractRoom;
		roomSettings = abstractRoom.roomSettings;
		string[] rows = abstractRoom.layout;
		Tiles = new Tile[rows[0].Length, rows.Length];
		for (int x = 0; x < rows[0].Length; x++)
		{
			for (int y = 0; y < rows.Length; y++)
			{
				char c = rows[rows.Length - 1 - y][x];
				Tiles[x, y] = new Tile { Solid = c == '#', wallbehind = c == '-' };
			}
		}
		foreach (PlacedObject placed in roomSettings.placedObjects.Where(p => p.type == PlacedObject.Type.WarpPoint))
		{
			Watcher.WarpPoint warpPoint = new(this, placed);
			warpPoints.Add(warpPoint);
			AddObject(warpPoint);
		}
	}

	public void Loaded() => On.Room._Loaded.Call(this);
	// On first realization the game spawns its own placed dangle fruit; then every entity is realized.
	internal void orig_Loaded()
	{
		for (int i = 0; abstractRoom.firstTimeRealized && i < roomSettings.placedObjects.Count; i++)
		{
			PlacedObject placed = roomSettings.placedObjects[i];
			if (placed.active && placed.type == PlacedObject.Type.DangleFruit && !(game.session is StoryGameSession story && story.saveState.ItemConsumed(world, false, abstractRoom.index, i)))
			{
				abstractRoom.AddEntity(new DangleFruit.AbstractDangleFruit(world, null, GetWorldCoordinate(placed.pos), game.GetNewID(), abstractRoom.index, i, false, placed.data as PlacedObject.ConsumableObjectData));
			}
		}
		foreach (AbstractPhysicalObject entity in abstractRoom.entities.ToList())
		{
			entity.RealizeInRoom();
		}
		abstractRoom.firstTimeRealized = false;
	}

	public void AddObject(UpdatableAndDeletable obj)
	{
		updateList.Add(obj);
		obj.room = this;
	}
	public void Update()
	{
		foreach (UpdatableAndDeletable obj in updateList.ToList().Where(o => !o.slatedForDeletetion))
		{
			obj.Update(false);
		}
		updateList.RemoveAll(o => o.slatedForDeletetion);
	}

	public Tile GetTile(int x, int y) => x >= 0 && y >= 0 && x < Tiles.GetLength(0) && y < Tiles.GetLength(1) ? Tiles[x, y] : outside;
	public Tile GetTile(IntVector2 pos) => GetTile(pos.x, pos.y);
	public Tile GetTile(Vector2 pos) => GetTile(GetTilePosition(pos));
	public IntVector2 GetTilePosition(Vector2 pos) => new(Mathf.FloorToInt(pos.x / 20f), Mathf.FloorToInt(pos.y / 20f));
	public WorldCoordinate GetWorldCoordinate(Vector2 pos)
	{
		IntVector2 tile = GetTilePosition(pos);
		return new WorldCoordinate(abstractRoom.index, tile.x, tile.y, -1);
	}
	public Vector2 MiddleOfTile(WorldCoordinate pos) => new(pos.x * 20f + 10f, pos.y * 20f + 10f);
	public FloatRect TileRect(IntVector2 pos) => new(pos.x * 20f, pos.y * 20f, pos.x * 20f + 20f, pos.y * 20f + 20f);
	public float Darkness(Vector2 pos) => darkness;
	/// <summary>
	/// Always 0 in this stub, because the room holds no light sources. The game sums the room's
	/// lights that reach the given position.
	/// </summary>
	public float LightSourceExposure(Vector2 pos) => 0f;
	public bool PointSubmerged(Vector2 pos) => pos.y < waterLevel;

	// A placement's object is already here when one from that placement came in through a warp.
	public bool CheckForWarpedObjects(int placedIndex) => abstractRoom.entities.Any(e => e.placedObjectOrigin == SetAbstractRoomAndPlacedObjectNumber(abstractRoom.name, placedIndex));
	public string SetAbstractRoomAndPlacedObjectNumber(string room, int placedIndex) => room + ":" + placedIndex;

	// There is no sound engine here: sounds are not played.
	public void PlaySound(SoundID soundId, Vector2 pos, float vol, float pitch) { }
	public void PlaySound(SoundID soundId, BodyChunk chunk, bool loop = false, float vol = 1f, float pitch = 1f) { }
}

public interface IDrawable
{
	void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
	void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
	void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette);
	void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner);
}

public class RoomPalette
{
	public Color skyColor, blackColor, fogColor;
}

public class RoomCamera
{
	public class SpriteLeaser
	{
		public FSprite[] sprites;
		public readonly IDrawable drawableObject;
		public bool deleteMeNextFrame;
		public SpriteLeaser(IDrawable obj, RoomCamera rCam)
		{
			drawableObject = obj;
			obj.InitiateSprites(this, rCam);
			obj.ApplyPalette(this, rCam, rCam.currentPalette);
		}
		public void AddSpritesToContainer(FContainer newContainer)
		{
			foreach (FSprite sprite in sprites)
			{
				newContainer.AddChild(sprite);
			}
		}
		public void CleanSpritesAndRemove()
		{
			deleteMeNextFrame = true;
			foreach (FSprite sprite in sprites)
			{
				sprite.RemoveFromContainer();
			}
		}
	}

	public readonly RainWorldGame game;
	public Room room;
	public Vector2 pos;
	public RoomPalette currentPalette = new() { skyColor = new(0.45f, 0.55f, 0.7f), blackColor = new(0.01f, 0.01f, 0.01f), fogColor = new(0.3f, 0.3f, 0.35f) };
	public readonly List<SpriteLeaser> spriteLeasers = new();
	readonly Dictionary<string, FContainer> containers = new();

	public RoomCamera(RainWorldGame game) => this.game = game;
	public FContainer ReturnFContainer(string layerName) => containers.TryGetValue(layerName, out FContainer layer) ? layer : containers[layerName] = new FContainer();

	// The level image: terrain and walls behind are dark, the rest is sky.
	public Color PixelColorAtCoordinate(Vector2 coord) => room.GetTile(coord).Solid || room.GetTile(coord).wallbehind ? currentPalette.blackColor : currentPalette.skyColor;

	public void MoveCamera(Room newRoom)
	{
		spriteLeasers.ForEach(s => s.CleanSpritesAndRemove());
		spriteLeasers.Clear();
		room = newRoom;
	}

	// Gives each new drawable in the room its sprites, then draws them all.
	public void DrawUpdate(float timeStacker)
	{
		foreach (IDrawable drawable in room.updateList.Where(o => !o.slatedForDeletetion).OfType<IDrawable>().ToList())
		{
			if (!spriteLeasers.Any(s => s.drawableObject == drawable))
			{
				spriteLeasers.Add(new SpriteLeaser(drawable, this));
			}
		}
		foreach (SpriteLeaser sLeaser in spriteLeasers.ToList())
		{
			sLeaser.drawableObject.DrawSprites(sLeaser, this, timeStacker, pos);
			if (sLeaser.deleteMeNextFrame)
			{
				spriteLeasers.Remove(sLeaser);
			}
		}
	}
}

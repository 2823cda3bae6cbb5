// Stand-in for the game's parts around its rooms: Watcher's warp points, the dev tools' objects page, the
// sandbox editor, unlocks and item icons, the slugpups' AI and Moon's conversations.
using System.Collections.Generic;
using UnityEngine;

namespace Watcher
{
	public class WarpPoint : UpdatableAndDeletable
	{
		public List<AbstractPhysicalObject.AbstractObjectType> blackListedObjectTypes;
		public Vector2 pos;
		public bool warpSequenceInProgress;
		public WarpPoint(Room room, PlacedObject placedObject) => On.Watcher.WarpPoint._ctor.Call(this, room, placedObject);
		internal void orig_ctor(Room room, PlacedObject placedObject)
		{
			this.room = room;
			pos = placedObject.pos;
			blackListedObjectTypes = new();
		}
		public float PullRadius => 100f;
	}
}

namespace DevInterface
{
	public class DevUI
	{
		public readonly Room room;
		public Vector2 mousePos;
		public DevUI(Room room) => this.room = room;
	}

	public class DevUINode
	{
		public readonly DevUI owner;
		public readonly string IDstring;
		public readonly List<DevUINode> subNodes = new();
		public DevUINode(DevUI owner, string IDstring)
		{
			this.owner = owner;
			this.IDstring = IDstring;
		}
	}

	public class PlacedObjectRepresentation : DevUINode
	{
		public readonly PlacedObject pObj;
		public PlacedObjectRepresentation(DevUI owner, string IDstring, DevUINode parentNode, PlacedObject pObj, string name) : base(owner, IDstring) => this.pObj = pObj;
	}

	public class ConsumableRepresentation : PlacedObjectRepresentation
	{
		public ConsumableRepresentation(DevUI owner, string IDstring, DevUINode parentNode, PlacedObject pObj, string name) : base(owner, IDstring, parentNode, pObj, name) { }
	}

	public class ObjectsPage : DevUINode
	{
		public enum DevObjectCategories { Unsorted, Consumable }

		public readonly List<DevUINode> tempNodes = new();
		public ObjectsPage(DevUI owner) : base(owner, "Objects_Page") { }
		public RoomSettings RoomSettings => owner.room.roomSettings;

		public void CreateObjRep(PlacedObject.Type tp, PlacedObject pObj) => On.DevInterface.ObjectsPage._CreateObjRep.Call(this, tp, pObj);
		// The game's own dangle fruit is placed at the mouse when new and shown as a consumable.
		internal void orig_CreateObjRep(PlacedObject.Type tp, PlacedObject pObj)
		{
			// Every type but DangleFruit gets no representation in this stub, so a new object of
			// another type is never added to the room settings here. The game builds a
			// representation for every placed type.
			if (tp != PlacedObject.Type.DangleFruit)
			{
				return;
			}
			if (pObj == null)
			{
				pObj = new PlacedObject(tp, null) { pos = owner.room.game.cameras[0].pos + owner.mousePos };
				RoomSettings.placedObjects.Add(pObj);
			}
			ConsumableRepresentation rep = new(owner, tp + "_Rep", this, pObj, tp.ToString());
			tempNodes.Add(rep);
			subNodes.Add(rep);
		}

		public DevObjectCategories DevObjectGetCategoryFromPlacedType(PlacedObject.Type type) => On.DevInterface.ObjectsPage._DevObjectGetCategoryFromPlacedType.Call(this, type);
		internal DevObjectCategories orig_DevObjectGetCategoryFromPlacedType(PlacedObject.Type type) =>
			type == PlacedObject.Type.DangleFruit ? DevObjectCategories.Consumable : DevObjectCategories.Unsorted;
	}
}

namespace ArenaBehaviors
{
	public class SandboxEditor
	{
		public class PlacedIconData
		{
			public Vector2 pos;
			public IconSymbol.IconSymbolData data;
			public EntityID ID;
		}

		public class StayOutOfTerrainIcon
		{
			public readonly Room room;
			public readonly IconSymbol.IconSymbolData iconData;
			public StayOutOfTerrainIcon(Room room, IconSymbol.IconSymbolData iconData)
			{
				this.room = room;
				this.iconData = iconData;
			}
			public bool AllowedTile(Vector2 tst) => On.ArenaBehaviors.SandboxEditor.StayOutOfTerrainIcon._AllowedTile.Call(this, tst);
			internal bool orig_AllowedTile(Vector2 tst) => !room.GetTile(tst).Solid;
		}
	}
}

public class IconSymbol
{
	public struct IconSymbolData
	{
		public AbstractPhysicalObject.AbstractObjectType itemType;
		public int intData;
	}
}

public static class ItemSymbol
{
	public static string SpriteNameForItem(AbstractPhysicalObject.AbstractObjectType itemType, int intData) => On.ItemSymbol._SpriteNameForItem.Call(itemType, intData);
	internal static string orig_SpriteNameForItem(AbstractPhysicalObject.AbstractObjectType itemType, int intData) => "Symbol_" + itemType;
	public static Color ColorForItem(AbstractPhysicalObject.AbstractObjectType itemType, int intData) => On.ItemSymbol._ColorForItem.Call(itemType, intData);
	internal static Color orig_ColorForItem(AbstractPhysicalObject.AbstractObjectType itemType, int intData) => new(0.66f, 0.66f, 0.66f);
}

public class MultiplayerUnlocks
{
	public class SandboxUnlockID : ExtEnum<SandboxUnlockID>
	{
		public SandboxUnlockID(string value, bool register = false) : base(value, register) { }
	}

	// The items that sandbox mode offers.
	public static readonly List<SandboxUnlockID> ItemUnlockList = new();
}

namespace MoreSlugcats
{
	public class SlugNPCAI
	{
		public class Food : ExtEnum<Food>
		{
			public Food(string value, bool register = false) : base(value, register) { }
			public static readonly Food NotCounted = new("NotCounted", true), Popcorn = new("Popcorn", true), DangleFruit = new("DangleFruit", true);
		}

		public int foodReaction;
		public Food GetFoodType(PhysicalObject food) => On.MoreSlugcats.SlugNPCAI._GetFoodType.Call(this, food);
		internal Food orig_GetFoodType(PhysicalObject food) => food is DangleFruit ? Food.DangleFruit : Food.NotCounted;
		public void AteFood(PhysicalObject food) => On.MoreSlugcats.SlugNPCAI._AteFood.Call(this, food);
		// A pup likes any food that counts.
		internal void orig_AteFood(PhysicalObject food)
		{
			if (GetFoodType(food) != Food.NotCounted)
			{
				// Every counted food gives the same fixed rise in this stub. In the game a pup's
				// reaction depends on its own likes and dislikes for each food type.
				foodReaction += 15;
			}
		}
	}
}

public class Conversation
{
	public enum ID { None, Moon_Misc_Item }

	public class DialogueEvent { }

	public class TextEvent : DialogueEvent
	{
		public readonly string text;
		public TextEvent(Conversation owner, int initialWait, string text, int textLinger) => this.text = text;
	}

	public ID id;
	public readonly List<DialogueEvent> events = new();
	// Lines are shown in the language they are written in.
	public string Translate(string s) => s;
}

public class SLOracleBehaviorHasMark
{
	public class MiscItemType : ExtEnum<MiscItemType>
	{
		public MiscItemType(string value, bool register = false) : base(value, register) { }
		public static readonly MiscItemType NA = new("NA", true), DangleFruit = new("DangleFruit", true);
	}

	public class MoonConversation : Conversation
	{
		public readonly SLOracleBehaviorHasMark myBehavior;
		public readonly MiscItemType describeItem;
		public MoonConversation(ID id, SLOracleBehaviorHasMark myBehavior, MiscItemType describeItem)
		{
			this.id = id;
			this.myBehavior = myBehavior;
			this.describeItem = describeItem;
			AddEvents();
		}
		public void AddEvents() => On.SLOracleBehaviorHasMark.MoonConversation._AddEvents.Call(this);
		internal void orig_AddEvents()
		{
			if (id == ID.Moon_Misc_Item && describeItem == MiscItemType.DangleFruit)
			{
				events.Add(new TextEvent(this, 10, Translate("It is a fruit, and you can eat it."), 0));
			}
		}
	}

	public bool isRepeatedDiscussion;
	/// <summary>
	/// This stub always gives this one line and ignores pearl. The game picks among several lines
	/// and words them differently for pearls.
	/// </summary>
	public string AlreadyDiscussedItemString(bool pearl) => "I think we have talked about this one before.";
	public MiscItemType TypeOfMiscItem(PhysicalObject testItem) => On.SLOracleBehaviorHasMark._TypeOfMiscItem.Call(this, testItem);
	internal MiscItemType orig_TypeOfMiscItem(PhysicalObject testItem) => testItem is DangleFruit ? MiscItemType.DangleFruit : MiscItemType.NA;
}

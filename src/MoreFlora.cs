/*
 * A BepInEx plugin that adds walnut shells, walnut pieces and depths fruit to Rain World through
 * On hooks. OnEnable registers the Fisobs content and installs hooks that spawn these objects from
 * placed objects on a room's first load, rebuild them from save strings, realize them into
 * physical objects, expose them on the dev-tools object page and give Moon lines about them. Atlas
 * loading and the warp-point hook wait for mod init, and disabling this mod unregisters the custom
 * enum values. Depths fruit reuse the dangle-fruit abstract and realized classes, with their
 * abstract type switched afterwards.
 */
using BepInEx;
using Watcher;
using RWCustom;
using MonoMod.RuntimeDetour;
using UnityEngine;
using System;
using System.Collections.Generic;
using Fisobs.Core;
using On.Watcher;
using System.Text.RegularExpressions;
using System.Globalization;

namespace MoreFlora;

[BepInPlugin("norvidor.moreflora", "MoreFlora", "1.0")]
sealed partial class MoreFlora : BaseUnityPlugin
{
    /// <summary>
    /// Static, so atlas loading runs once per process even if OnModsInit fires again.
    /// </summary>
    private static bool initiated = false;
    public void Awake()
    {
        // Atlases and the warp-point hook are set up at the game's mod init, after orig has run.
        On.RainWorld.OnModsInit += Init;
    }
    public void Init(On.RainWorld.orig_OnModsInit orig, RainWorld self)
    {
        orig(self);
        if (ModManager.Watcher)
        {
            // Installed only when ModManager.Watcher is set.
            On.Watcher.WarpPoint.ctor += WarpPoint_ctor;
        }
        if (!initiated)
        {
            initiated = true;
            Futile.atlasManager.LoadAtlas("atlases/Walnut");
            Futile.atlasManager.LoadAtlas("atlases/DepthsFruit");
        }
    }
    public void OnEnable()
    {
        // Initialize fisobs's
        Content.Register(new WalnutShellFisob());
        Content.Register(new WalnutPieceFisob());
        Content.Register(new DepthsFruitFisob());

        DangleFruitHooks.OnEnable();
        SlugNPCAIHooks.OnEnable();

        // Realize runs orig first and then replaces the realized object for the custom types.
        On.AbstractPhysicalObject.Realize += AbstractPhysicalObject_Realize;

        On.DevInterface.ObjectsPage.CreateObjRep += ObjectsPage_CreateObjRep;
        On.DevInterface.ObjectsPage.DevObjectGetCategoryFromPlacedType += ObjectsPage_DevObjectGetCategoryFromPlacedType;
        On.PlacedObject.GenerateEmptyData += PlacedObject_GenerateEmptyData;
        On.Room.Loaded += Room_Loaded;
        On.RainWorldGame.ctor += RainWorldGame_ctor;
        On.ArenaBehaviors.SandboxEditor.StayOutOfTerrainIcon.AllowedTile += StayOutOfTerrainIcon_AllowedTile;
        On.RainWorld.OnModsDisabled += RainWorld_OnModsDisabled;
        On.SaveState.AbstractPhysicalObjectFromString += SaveState_AbstractPhysicalObjectFromString;
        On.AbstractConsumable.IsTypeConsumable += AbstractConsumable_IsTypeConsumable;
        On.SLOracleBehaviorHasMark.TypeOfMiscItem += SLOracleBehaviorHasMark_TypeOfMiscItem;
        On.SLOracleBehaviorHasMark.MoonConversation.AddEvents += MoonConversation_AddEvents;
    }

    private void WarpPoint_ctor(On.Watcher.WarpPoint.orig_ctor orig, Watcher.WarpPoint self, Room room, PlacedObject placedObject)
    {
        orig(self, room, placedObject);
        // Adds WalnutShell to the blacklist after the base constructor has filled it, and the
        // Contains check keeps it from being added twice.
        if (!self.blackListedObjectTypes.Contains(AbstractObjectType.WalnutShell))
        {
            self.blackListedObjectTypes.Add(AbstractObjectType.WalnutShell);
        }
    }
    /// <summary>
    /// Shells and depths fruit are built as AbstractConsumable, so both must report consumable;
    /// walnut pieces fall through to orig.
    /// </summary>
    private static bool AbstractConsumable_IsTypeConsumable(On.AbstractConsumable.orig_IsTypeConsumable orig, AbstractPhysicalObject.AbstractObjectType type)
    {
        if (type == AbstractObjectType.WalnutShell || type == AbstractObjectType.DepthsFruit)
        {
            return true;
        }
        return orig(type);
    }
    /// <summary>
    /// Save strings are fields joined by &lt;oA&gt;: an EntityID, optionally followed by &lt;oB&gt;
    /// and a ripple layer, then the type name and a WorldCoordinate. Example:
    /// "&lt;id&gt;&lt;oB&gt;2&lt;oA&gt;DepthsFruit&lt;oA&gt;&lt;pos&gt;&lt;oA&gt;3&lt;oA&gt;7&lt;oA&gt;1"
    /// gives rippleLayer 2 and a dangle fruit with origin room 3, placed object 7 and its flag set
    /// by "1".
    /// </summary>
    private static AbstractPhysicalObject SaveState_AbstractPhysicalObjectFromString(On.SaveState.orig_AbstractPhysicalObjectFromString orig, World world, string objString)
    {
        try
        {
            string[] fields = System.Text.RegularExpressions.Regex.Split(objString, "<oA>");
            int rippleLayer = 0;
            EntityID id;
            if (fields[0].Contains("<oB>"))
            {
                string[] idAndLayer = System.Text.RegularExpressions.Regex.Split(fields[0], "<oB>");
                id = EntityID.FromString(idAndLayer[0]);
                rippleLayer = int.Parse(idAndLayer[1], NumberStyles.Any, CultureInfo.InvariantCulture);
            }
            else
            {
                id = EntityID.FromString(fields[0]);
            }
            // Passing false looks up the name without registering it, so an unknown name matches
            // none of the checks below and the string is handed to orig.
            AbstractPhysicalObject.AbstractObjectType abstractObjectType = new AbstractPhysicalObject.AbstractObjectType(fields[1], false);
            WorldCoordinate pos = WorldCoordinate.FromString(fields[2]);
            AbstractPhysicalObject abstractPhysicalObject = null;
            if (abstractObjectType == AbstractObjectType.WalnutShell)
            {
                abstractPhysicalObject = new AbstractConsumable(world, abstractObjectType, null, pos, id,
                int.Parse(fields[3], NumberStyles.Any, CultureInfo.InvariantCulture),
                int.Parse(fields[4], NumberStyles.Any, CultureInfo.InvariantCulture), null);
                // Fields from index 5 on are kept as unrecognized attributes rather than dropped.
                abstractPhysicalObject.unrecognizedAttributes = SaveUtils.PopulateUnrecognizedStringAttrs(fields, 5);
            }
            else if (abstractObjectType == AbstractObjectType.DepthsFruit)
            {
                abstractPhysicalObject = new DangleFruit.AbstractDangleFruit(world, null, pos, id,
                int.Parse(fields[3], NumberStyles.Any, CultureInfo.InvariantCulture),
                int.Parse(fields[4], NumberStyles.Any, CultureInfo.InvariantCulture), fields.Length > 5 && fields[5] == "1", null);
                // The dangle-fruit constructor sets its own type, so it is overwritten here;
                // otherwise the object would be treated as a plain dangle fruit.
                abstractPhysicalObject.type = AbstractObjectType.DepthsFruit;
                // Field 5 holds the dangle-fruit flag, so unrecognized attributes start at 6.
                abstractPhysicalObject.unrecognizedAttributes = SaveUtils.PopulateUnrecognizedStringAttrs(fields, 6);
            }
            else if (abstractObjectType == AbstractObjectType.WalnutPiece)
            {
                abstractPhysicalObject = new AbstractPhysicalObject(world, abstractObjectType, null, pos, id);
                // Walnut pieces carry no consumable fields, so extra attributes start right after
                // the position.
                abstractPhysicalObject.unrecognizedAttributes = SaveUtils.PopulateUnrecognizedStringAttrs(fields, 3);
            }
            if (abstractPhysicalObject != null)
            {
                abstractPhysicalObject.rippleLayer = rippleLayer;
                return abstractPhysicalObject;
            }
        }
        catch (Exception exception)
        {
            // A parse failure, such as a missing field or a bad number, is logged, and the string
            // then goes to orig instead of breaking the load.
            Custom.LogWarning(new string[]
            {
        "MoreFlora: [EXCEPTION] AbstractPhysicalObjectFromString:",
        objString,
        "--",
        exception.Message,
        "--",
        exception.StackTrace
            });
        }
        // Reached both for other types and after a caught exception.
        return orig(world, objString);
    }
    private static void MoonConversation_AddEvents(On.SLOracleBehaviorHasMark.MoonConversation.orig_AddEvents orig, SLOracleBehaviorHasMark.MoonConversation self)
    {
        // Only misc-item conversations about the two custom items are extended, and these events
        // are queued before orig runs.
        if (self.id == Conversation.ID.Moon_Misc_Item && (self.describeItem == SLOracleMiscItemType.DepthsFruit || self.describeItem == SLOracleMiscItemType.WalnutPiece))
        {
            // With MMF, a repeat visit opens with the already-discussed line before the
            // description.
            if (ModManager.MMF && self.myBehavior.isRepeatedDiscussion)
            {
                self.events.Add(new Conversation.TextEvent(self, 0, self.myBehavior.AlreadyDiscussedItemString(false), 10));
            }
            if (self.describeItem == SLOracleMiscItemType.WalnutPiece)
            {
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("This is a walnut! A long time ago, they were thought to bring good luck."), 0));
            }
            if (self.describeItem == SLOracleMiscItemType.DepthsFruit)
            {
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("Ah... This is a bug pupa, but there are traces of void fluid inside, so the interior is partially dissolved<LINE>while the shell remains mostly intact. It's almost as fascinating as it is disturbing."), 0));
                self.events.Add(new Conversation.TextEvent(self, 10, self.Translate("The concentration is low enough that you won't accomplish anything by eating it, but it still contains enough<LINE>void fluid that doing so would not be pleasant. Now, would you please take it somewhere else?"), 0));
            }
        }
        orig(self);
    }
    private static SLOracleBehaviorHasMark.MiscItemType SLOracleBehaviorHasMark_TypeOfMiscItem(On.SLOracleBehaviorHasMark.orig_TypeOfMiscItem orig, SLOracleBehaviorHasMark self, PhysicalObject testItem)
    {
        // Walnut pieces are matched by their realized class. Depths fruit are matched by abstract
        // type, since they realize as DangleFruit and a class check could not tell them from
        // ordinary dangle fruit.
        if (testItem is WalnutPiece)
        {
            return SLOracleMiscItemType.WalnutPiece;
        }

        if (testItem.abstractPhysicalObject != null && testItem.abstractPhysicalObject.type == AbstractObjectType.DepthsFruit)
        {
            return SLOracleMiscItemType.DepthsFruit;
        }
        return orig(self, testItem);
    }

    private static void RainWorld_OnModsDisabled(On.RainWorld.orig_OnModsDisabled orig, RainWorld self, ModManager.Mod[] newlyDisabledMods)
    {
        orig(self, newlyDisabledMods);
        for (int i = 0; i < newlyDisabledMods.Length; i++)
        {
            // All four sets of custom enum values are unregistered only when this mod's id is
            // among the newly disabled mods; break stops at the first match.
            if (newlyDisabledMods[i].id == "norvidor.moreflora")
            {
                SLOracleMiscItemType.UnregisterValues();
                SlugNPCAIFood.UnregisterValues();
                PlacedObjectType.UnregisterValues();
                AbstractObjectType.UnregisterValues();
                break;
            }
        }
    }

    private static void RainWorldGame_ctor(On.RainWorldGame.orig_ctor orig, RainWorldGame self, ProcessManager manager)
    {
        orig(self, manager);
        // Each new game gets a fresh depthsStalks list, so stalks from an earlier game are not
        // kept.
        DangleFruitHooks.depthsStalks = new List<DangleFruit.Stalk>();
    }
    private static void Room_Loaded(On.Room.orig_Loaded orig, Room self)
    {
        // Rooms without a game go straight to orig and spawn no custom objects.
        if (self.game == null)
        {
            orig(self);
            return;
        }
        // Custom objects are created only the first time the room is realized; later loads add
        // none here.
        if (self.abstractRoom.firstTimeRealized)
        {
            // Pass 1 covers every placed object as it stands. Pass 2 runs only when the room has
            // no warp points and temporarily reactivates objects that a warp filter deactivated,
            // so they spawn too. Example: such an object is skipped in pass 1 while inactive, is
            // set active and spawned in pass 2, and is then set inactive again below.
            for (int filterStep = 1; filterStep <= 2; filterStep++)
            {
                if (filterStep != 2 || self.warpPoints.Count <= 0)
                {
                    for (int j = 0; j < self.roomSettings.placedObjects.Count; j++)
                    {
                        bool inThisPass = false;
                        if (filterStep == 2 && self.roomSettings.placedObjects[j].deactivatedByWarpFilter)
                        {
                            self.roomSettings.placedObjects[j].active = true;
                            inThisPass = true;
                        }
                        else if (filterStep == 1)
                        {
                            inThisPass = true;
                        }
                        // Objects flagged by CheckForWarpedObjects are not spawned.
                        if (inThisPass && self.roomSettings.placedObjects[j].active && !self.CheckForWarpedObjects(j))
                        {
                            // In story mode, a placed walnut is skipped once the save records its
                            // room index and placed-object number as consumed; other session types
                            // always spawn it.
                            if (self.roomSettings.placedObjects[j].type == PlacedObjectType.Walnut && (!(self.game.session is StoryGameSession) || !(self.game.session as StoryGameSession).saveState.ItemConsumed(self.world, false, self.abstractRoom.index, j)))
                            {
                                AbstractConsumable entity = new AbstractConsumable(self.world, AbstractObjectType.WalnutShell, null, self.GetWorldCoordinate(self.roomSettings.placedObjects[j].pos), self.game.GetNewID(), self.abstractRoom.index, j, self.roomSettings.placedObjects[j].data as PlacedObject.ConsumableObjectData);
                                entity.isConsumed = false;
                                self.abstractRoom.AddEntity(entity);
                                // The origin pairs the room name with placed-object index j, tying
                                // this entity to its exact placement.
                                entity.placedObjectOrigin = self.SetAbstractRoomAndPlacedObjectNumber(self.abstractRoom.name, j);
                            }
                            if (self.roomSettings.placedObjects[j].type == PlacedObjectType.DepthsFruit && (!(self.game.session is StoryGameSession) || !(self.game.session as StoryGameSession).saveState.ItemConsumed(self.world, false, self.abstractRoom.index, j)))
                            {
                                // Same steps as the walnut case, but built as a dangle fruit and
                                // retyped to DepthsFruit, matching how save strings are rebuilt.
                                AbstractConsumable entity = new DangleFruit.AbstractDangleFruit(self.world, null, self.GetWorldCoordinate(self.roomSettings.placedObjects[j].pos), self.game.GetNewID(), self.abstractRoom.index, j, false, self.roomSettings.placedObjects[j].data as PlacedObject.ConsumableObjectData);
                                entity.type = AbstractObjectType.DepthsFruit;
                                entity.isConsumed = false;
                                self.abstractRoom.AddEntity(entity);
                                entity.placedObjectOrigin = self.SetAbstractRoomAndPlacedObjectNumber(self.abstractRoom.name, j);
                            }
                        }
                        // Runs in both passes, so every warp-filtered object ends up inactive
                        // whatever pass 2 set.
                        if (self.roomSettings.placedObjects[j].deactivatedByWarpFilter)
                        {
                            self.roomSettings.placedObjects[j].active = false;
                        }
                    }
                }
            }
        }
        // orig runs after spawning, so these entities are already in the abstract room when the
        // base load continues.
        orig(self);
    }

    private static void PlacedObject_GenerateEmptyData(On.PlacedObject.orig_GenerateEmptyData orig, PlacedObject self)
    {
        orig(self);
        // Both custom placed types get consumable data, which the room-load spawn code reads back
        // as ConsumableObjectData.
        if (self.type == PlacedObjectType.Walnut || self.type == PlacedObjectType.DepthsFruit)
        {
            self.data = new PlacedObject.ConsumableObjectData(self);
        }
    }

    private static void AbstractPhysicalObject_Realize(On.AbstractPhysicalObject.orig_Realize orig, AbstractPhysicalObject self)
    {
        // orig runs first, and for the custom types its realized object is replaced.
        orig(self);
        if (self.type == AbstractObjectType.WalnutShell)
        {
            self.realizedObject = new WalnutShell(self);
        }
        if (self.type == AbstractObjectType.WalnutPiece)
        {
            self.realizedObject = new WalnutPiece(self);
        }
        if (self.type == AbstractObjectType.DepthsFruit)
        {
            self.realizedObject = new DangleFruit(self);
        }
    }

    private static void ObjectsPage_CreateObjRep(On.DevInterface.ObjectsPage.orig_CreateObjRep orig, DevInterface.ObjectsPage self, PlacedObject.Type tp, PlacedObject pObj)
    {
        if (tp == PlacedObjectType.Walnut || tp == PlacedObjectType.DepthsFruit)
        {
            // A new object is created and added to the room settings here, before orig is called.
            // It is placed at the camera position plus a point a quarter of the way from the mouse
            // toward a fixed offset, moved 0.2 in a random direction.
            if (pObj == null)
            {
                pObj = new PlacedObject(tp, null);
                pObj.pos = self.owner.room.game.cameras[0].pos + Vector2.Lerp(self.owner.mousePos, new Vector2(-683f, 384f), 0.25f) + Custom.DegToVec(UnityEngine.Random.value * 360f) * 0.2f;
                self.RoomSettings.placedObjects.Add(pObj);
            }
        }
        orig(self, tp, pObj);
        DevInterface.PlacedObjectRepresentation placedObjectRepresentation = null;
        // A ConsumableRepresentation named after the type plus "_Rep" is then added to both
        // tempNodes and subNodes.
        if (tp == PlacedObjectType.Walnut || tp == PlacedObjectType.DepthsFruit)
        {
            placedObjectRepresentation = new DevInterface.ConsumableRepresentation(self.owner, tp + "_Rep", self, pObj, tp.ToString());
        }
        if (placedObjectRepresentation != null)
        {
            self.tempNodes.Add(placedObjectRepresentation);
            self.subNodes.Add(placedObjectRepresentation);
        }
    }

    private static DevInterface.ObjectsPage.DevObjectCategories ObjectsPage_DevObjectGetCategoryFromPlacedType(On.DevInterface.ObjectsPage.orig_DevObjectGetCategoryFromPlacedType orig, DevInterface.ObjectsPage self, PlacedObject.Type type)
    {
        // Both custom placed types are listed under the Consumable category of the object page.
        if (type == PlacedObjectType.Walnut || type == PlacedObjectType.DepthsFruit)
        {
            return DevInterface.ObjectsPage.DevObjectCategories.Consumable;
        }
        return orig(self, type);
    }

    private static bool StayOutOfTerrainIcon_AllowedTile(On.ArenaBehaviors.SandboxEditor.StayOutOfTerrainIcon.orig_AllowedTile orig, ArenaBehaviors.SandboxEditor.StayOutOfTerrainIcon self, Vector2 tst)
    {
        // A shell has no gravity and breaks once pushed 15 from its anchor, so terrain beside its tile
        // would push it out and break it; it may only go where no tile around it is solid.
        if (self.iconData.itemType == AbstractObjectType.WalnutShell)
        {
            // Checks the 3x3 block of tiles centred on the tested point, and any solid tile
            // rejects it. Example: a point in tile (10,5) is allowed only if tiles 9 to 11 across
            // and 4 to 6 up are all non-solid.
            IntVector2 tile = self.room.GetTilePosition(tst);
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    if (self.room.GetTile(tile.x + x, tile.y + y).Solid)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        // Every other item type keeps the base placement rule.
        return orig(self, tst);
    }
}

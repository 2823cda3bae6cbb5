// Stand-in for MonoMod and the hook classes (On.*) that the game is modded through: each event keeps the hooks
// added to it, and the hooked game method runs them around its own body, the last added outermost.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MonoMod.RuntimeDetour;
using UnityEngine;

namespace MonoMod.RuntimeDetour
{
	public sealed class HookList<O> where O : Delegate
	{
		readonly O body;
		readonly List<Delegate> hooks = new();
		public HookList(O body) => this.body = Call = body;

		// The body inside every hook, each hook handed the one before it as orig.
		public O Call { get; private set; }
		public void Add(Delegate hook)
		{
			hooks.Add(hook);
			Chain();
		}
		public void Remove(Delegate hook)
		{
			hooks.Remove(hook);
			Chain();
		}
		void Chain()
		{
			Call = body;
			foreach (Delegate hook in hooks)
			{
				ParameterExpression[] args = typeof(O).GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
				Call = Expression.Lambda<O>(Expression.Invoke(Expression.Constant(hook), args.Prepend<Expression>(Expression.Constant(Call))), args).Compile();
			}
		}
	}
}

namespace On
{
	public static class RainWorld
	{
		public delegate void orig_OnModsInit(global::RainWorld self);
		public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
		internal static readonly HookList<orig_OnModsInit> _OnModsInit = new(self => { });
		public static event hook_OnModsInit OnModsInit { add => _OnModsInit.Add(value); remove => _OnModsInit.Remove(value); }
		public delegate void orig_OnModsDisabled(global::RainWorld self, global::ModManager.Mod[] newlyDisabledMods);
		public delegate void hook_OnModsDisabled(orig_OnModsDisabled orig, global::RainWorld self, global::ModManager.Mod[] newlyDisabledMods);
		internal static readonly HookList<orig_OnModsDisabled> _OnModsDisabled = new((self, newlyDisabledMods) => self.orig_OnModsDisabled(newlyDisabledMods));
		public static event hook_OnModsDisabled OnModsDisabled { add => _OnModsDisabled.Add(value); remove => _OnModsDisabled.Remove(value); }
	}
	public static class RainWorldGame
	{
		public delegate void orig_ctor(global::RainWorldGame self, global::ProcessManager manager);
		public delegate void hook_ctor(orig_ctor orig, global::RainWorldGame self, global::ProcessManager manager);
		internal static readonly HookList<orig_ctor> _ctor = new((self, manager) => self.orig_ctor(manager));
		public static event hook_ctor ctor { add => _ctor.Add(value); remove => _ctor.Remove(value); }
	}
	public static class AbstractPhysicalObject
	{
		public delegate void orig_Realize(global::AbstractPhysicalObject self);
		public delegate void hook_Realize(orig_Realize orig, global::AbstractPhysicalObject self);
		internal static readonly HookList<orig_Realize> _Realize = new(self => self.orig_Realize());
		public static event hook_Realize Realize { add => _Realize.Add(value); remove => _Realize.Remove(value); }
	}
	public static class AbstractConsumable
	{
		public delegate bool orig_IsTypeConsumable(global::AbstractPhysicalObject.AbstractObjectType type);
		public delegate bool hook_IsTypeConsumable(orig_IsTypeConsumable orig, global::AbstractPhysicalObject.AbstractObjectType type);
		internal static readonly HookList<orig_IsTypeConsumable> _IsTypeConsumable = new(global::AbstractConsumable.orig_IsTypeConsumable);
		public static event hook_IsTypeConsumable IsTypeConsumable { add => _IsTypeConsumable.Add(value); remove => _IsTypeConsumable.Remove(value); }
	}
	public static class PlacedObject
	{
		public delegate void orig_GenerateEmptyData(global::PlacedObject self);
		public delegate void hook_GenerateEmptyData(orig_GenerateEmptyData orig, global::PlacedObject self);
		internal static readonly HookList<orig_GenerateEmptyData> _GenerateEmptyData = new(self => self.orig_GenerateEmptyData());
		public static event hook_GenerateEmptyData GenerateEmptyData { add => _GenerateEmptyData.Add(value); remove => _GenerateEmptyData.Remove(value); }
	}
	public static class Room
	{
		public delegate void orig_Loaded(global::Room self);
		public delegate void hook_Loaded(orig_Loaded orig, global::Room self);
		internal static readonly HookList<orig_Loaded> _Loaded = new(self => self.orig_Loaded());
		public static event hook_Loaded Loaded { add => _Loaded.Add(value); remove => _Loaded.Remove(value); }
	}
	public static class SaveState
	{
		public delegate global::AbstractPhysicalObject orig_AbstractPhysicalObjectFromString(global::World world, string objString);
		public delegate global::AbstractPhysicalObject hook_AbstractPhysicalObjectFromString(orig_AbstractPhysicalObjectFromString orig, global::World world, string objString);
		internal static readonly HookList<orig_AbstractPhysicalObjectFromString> _AbstractPhysicalObjectFromString = new(global::SaveState.orig_AbstractPhysicalObjectFromString);
		public static event hook_AbstractPhysicalObjectFromString AbstractPhysicalObjectFromString { add => _AbstractPhysicalObjectFromString.Add(value); remove => _AbstractPhysicalObjectFromString.Remove(value); }
	}
	public static class PhysicalObject
	{
		public delegate void orig_HitByExplosion(global::PhysicalObject self, float hitFac, global::Explosion explosion, int hitChunk);
		public delegate void hook_HitByExplosion(orig_HitByExplosion orig, global::PhysicalObject self, float hitFac, global::Explosion explosion, int hitChunk);
		internal static readonly HookList<orig_HitByExplosion> _HitByExplosion = new((self, hitFac, explosion, hitChunk) => self.orig_HitByExplosion(hitFac, explosion, hitChunk));
		public static event hook_HitByExplosion HitByExplosion { add => _HitByExplosion.Add(value); remove => _HitByExplosion.Remove(value); }
	}
	public static class DangleFruit
	{
		public delegate void orig_ctor(global::DangleFruit self, global::AbstractPhysicalObject abstractPhysicalObject);
		public delegate void hook_ctor(orig_ctor orig, global::DangleFruit self, global::AbstractPhysicalObject abstractPhysicalObject);
		internal static readonly HookList<orig_ctor> _ctor = new((self, abstractPhysicalObject) => self.orig_ctor(abstractPhysicalObject));
		public static event hook_ctor ctor { add => _ctor.Add(value); remove => _ctor.Remove(value); }
		public delegate void orig_Update(global::DangleFruit self, bool eu);
		public delegate void hook_Update(orig_Update orig, global::DangleFruit self, bool eu);
		internal static readonly HookList<orig_Update> _Update = new((self, eu) => self.orig_Update(eu));
		public static event hook_Update Update { add => _Update.Add(value); remove => _Update.Remove(value); }
		public delegate void orig_BitByPlayer(global::DangleFruit self, global::Creature.Grasp grasp, bool eu);
		public delegate void hook_BitByPlayer(orig_BitByPlayer orig, global::DangleFruit self, global::Creature.Grasp grasp, bool eu);
		internal static readonly HookList<orig_BitByPlayer> _BitByPlayer = new((self, grasp, eu) => self.orig_BitByPlayer(grasp, eu));
		public static event hook_BitByPlayer BitByPlayer { add => _BitByPlayer.Add(value); remove => _BitByPlayer.Remove(value); }
		public delegate void orig_InitiateSprites(global::DangleFruit self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam);
		public delegate void hook_InitiateSprites(orig_InitiateSprites orig, global::DangleFruit self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam);
		internal static readonly HookList<orig_InitiateSprites> _InitiateSprites = new((self, sLeaser, rCam) => self.orig_InitiateSprites(sLeaser, rCam));
		public static event hook_InitiateSprites InitiateSprites { add => _InitiateSprites.Add(value); remove => _InitiateSprites.Remove(value); }
		public delegate void orig_DrawSprites(global::DangleFruit self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos);
		public delegate void hook_DrawSprites(orig_DrawSprites orig, global::DangleFruit self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos);
		internal static readonly HookList<orig_DrawSprites> _DrawSprites = new((self, sLeaser, rCam, timeStacker, camPos) => self.orig_DrawSprites(sLeaser, rCam, timeStacker, camPos));
		public static event hook_DrawSprites DrawSprites { add => _DrawSprites.Add(value); remove => _DrawSprites.Remove(value); }
		public delegate void orig_ApplyPalette(global::DangleFruit self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, global::RoomPalette palette);
		public delegate void hook_ApplyPalette(orig_ApplyPalette orig, global::DangleFruit self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, global::RoomPalette palette);
		internal static readonly HookList<orig_ApplyPalette> _ApplyPalette = new((self, sLeaser, rCam, palette) => self.orig_ApplyPalette(sLeaser, rCam, palette));
		public static event hook_ApplyPalette ApplyPalette { add => _ApplyPalette.Add(value); remove => _ApplyPalette.Remove(value); }
		public delegate void orig_AddToContainer(global::DangleFruit self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, global::FContainer newContatiner);
		public delegate void hook_AddToContainer(orig_AddToContainer orig, global::DangleFruit self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, global::FContainer newContatiner);
		internal static readonly HookList<orig_AddToContainer> _AddToContainer = new((self, sLeaser, rCam, newContatiner) => self.orig_AddToContainer(sLeaser, rCam, newContatiner));
		public static event hook_AddToContainer AddToContainer { add => _AddToContainer.Add(value); remove => _AddToContainer.Remove(value); }
		public static class Stalk
		{
			public delegate void orig_ctor(global::DangleFruit.Stalk self, global::DangleFruit fruit, global::Room room, Vector2 fruitPos);
			public delegate void hook_ctor(orig_ctor orig, global::DangleFruit.Stalk self, global::DangleFruit fruit, global::Room room, Vector2 fruitPos);
			internal static readonly HookList<orig_ctor> _ctor = new((self, fruit, room, fruitPos) => self.orig_ctor(fruit, room, fruitPos));
			public static event hook_ctor ctor { add => _ctor.Add(value); remove => _ctor.Remove(value); }
			public delegate void orig_Update(global::DangleFruit.Stalk self, bool eu);
			public delegate void hook_Update(orig_Update orig, global::DangleFruit.Stalk self, bool eu);
			internal static readonly HookList<orig_Update> _Update = new((self, eu) => self.orig_Update(eu));
			public static event hook_Update Update { add => _Update.Add(value); remove => _Update.Remove(value); }
			public delegate void orig_DrawSprites(global::DangleFruit.Stalk self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos);
			public delegate void hook_DrawSprites(orig_DrawSprites orig, global::DangleFruit.Stalk self, global::RoomCamera.SpriteLeaser sLeaser, global::RoomCamera rCam, float timeStacker, Vector2 camPos);
			internal static readonly HookList<orig_DrawSprites> _DrawSprites = new((self, sLeaser, rCam, timeStacker, camPos) => self.orig_DrawSprites(sLeaser, rCam, timeStacker, camPos));
			public static event hook_DrawSprites DrawSprites { add => _DrawSprites.Add(value); remove => _DrawSprites.Remove(value); }
		}
	}
	public static class Player
	{
		public delegate global::Player.ObjectGrabability orig_Grabability(global::Player self, global::PhysicalObject obj);
		public delegate global::Player.ObjectGrabability hook_Grabability(orig_Grabability orig, global::Player self, global::PhysicalObject obj);
		internal static readonly HookList<orig_Grabability> _Grabability = new((self, obj) => self.orig_Grabability(obj));
		public static event hook_Grabability Grabability { add => _Grabability.Add(value); remove => _Grabability.Remove(value); }
		public delegate bool orig_IsObjectThrowable(global::Player self, global::PhysicalObject obj);
		public delegate bool hook_IsObjectThrowable(orig_IsObjectThrowable orig, global::Player self, global::PhysicalObject obj);
		internal static readonly HookList<orig_IsObjectThrowable> _IsObjectThrowable = new((self, obj) => self.orig_IsObjectThrowable(obj));
		public static event hook_IsObjectThrowable IsObjectThrowable { add => _IsObjectThrowable.Add(value); remove => _IsObjectThrowable.Remove(value); }
		public delegate int orig_NourishmentOfObjectEaten(global::Player self, global::IPlayerEdible eatenObject);
		public delegate int hook_NourishmentOfObjectEaten(orig_NourishmentOfObjectEaten orig, global::Player self, global::IPlayerEdible eatenObject);
		internal static readonly HookList<orig_NourishmentOfObjectEaten> _NourishmentOfObjectEaten = new((self, eatenObject) => self.orig_NourishmentOfObjectEaten(eatenObject));
		public static event hook_NourishmentOfObjectEaten NourishmentOfObjectEaten { add => _NourishmentOfObjectEaten.Add(value); remove => _NourishmentOfObjectEaten.Remove(value); }
	}
	public static class Scavenger
	{
		public delegate int orig_CollectScore(global::Scavenger self, global::PhysicalObject obj);
		public delegate int hook_CollectScore(orig_CollectScore orig, global::Scavenger self, global::PhysicalObject obj);
		internal static readonly HookList<orig_CollectScore> _CollectScore = new((self, obj) => self.orig_CollectScore(obj));
		public static event hook_CollectScore CollectScore { add => _CollectScore.Add(value); remove => _CollectScore.Remove(value); }
		public delegate int orig_WeaponScore(global::Scavenger self, global::PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection);
		public delegate int hook_WeaponScore(orig_WeaponScore orig, global::Scavenger self, global::PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection);
		internal static readonly HookList<orig_WeaponScore> _WeaponScore = new((self, obj, pickupDropInsteadOfWeaponSelection) => self.orig_WeaponScore(obj, pickupDropInsteadOfWeaponSelection));
		public static event hook_WeaponScore WeaponScore { add => _WeaponScore.Add(value); remove => _WeaponScore.Remove(value); }
	}
	public static class ItemSymbol
	{
		public delegate string orig_SpriteNameForItem(global::AbstractPhysicalObject.AbstractObjectType itemType, int intData);
		public delegate string hook_SpriteNameForItem(orig_SpriteNameForItem orig, global::AbstractPhysicalObject.AbstractObjectType itemType, int intData);
		internal static readonly HookList<orig_SpriteNameForItem> _SpriteNameForItem = new(global::ItemSymbol.orig_SpriteNameForItem);
		public static event hook_SpriteNameForItem SpriteNameForItem { add => _SpriteNameForItem.Add(value); remove => _SpriteNameForItem.Remove(value); }
		public delegate Color orig_ColorForItem(global::AbstractPhysicalObject.AbstractObjectType itemType, int intData);
		public delegate Color hook_ColorForItem(orig_ColorForItem orig, global::AbstractPhysicalObject.AbstractObjectType itemType, int intData);
		internal static readonly HookList<orig_ColorForItem> _ColorForItem = new(global::ItemSymbol.orig_ColorForItem);
		public static event hook_ColorForItem ColorForItem { add => _ColorForItem.Add(value); remove => _ColorForItem.Remove(value); }
	}
	public static class SandboxGameSession
	{
		public delegate void orig_SpawnEntity(global::SandboxGameSession self, global::ArenaBehaviors.SandboxEditor.PlacedIconData placedIconData);
		public delegate void hook_SpawnEntity(orig_SpawnEntity orig, global::SandboxGameSession self, global::ArenaBehaviors.SandboxEditor.PlacedIconData placedIconData);
		internal static readonly HookList<orig_SpawnEntity> _SpawnEntity = new((self, placedIconData) => self.orig_SpawnEntity(placedIconData));
		public static event hook_SpawnEntity SpawnEntity { add => _SpawnEntity.Add(value); remove => _SpawnEntity.Remove(value); }
	}
	public static class SLOracleBehaviorHasMark
	{
		public delegate global::SLOracleBehaviorHasMark.MiscItemType orig_TypeOfMiscItem(global::SLOracleBehaviorHasMark self, global::PhysicalObject testItem);
		public delegate global::SLOracleBehaviorHasMark.MiscItemType hook_TypeOfMiscItem(orig_TypeOfMiscItem orig, global::SLOracleBehaviorHasMark self, global::PhysicalObject testItem);
		internal static readonly HookList<orig_TypeOfMiscItem> _TypeOfMiscItem = new((self, testItem) => self.orig_TypeOfMiscItem(testItem));
		public static event hook_TypeOfMiscItem TypeOfMiscItem { add => _TypeOfMiscItem.Add(value); remove => _TypeOfMiscItem.Remove(value); }
		public static class MoonConversation
		{
			public delegate void orig_AddEvents(global::SLOracleBehaviorHasMark.MoonConversation self);
			public delegate void hook_AddEvents(orig_AddEvents orig, global::SLOracleBehaviorHasMark.MoonConversation self);
			internal static readonly HookList<orig_AddEvents> _AddEvents = new(self => self.orig_AddEvents());
			public static event hook_AddEvents AddEvents { add => _AddEvents.Add(value); remove => _AddEvents.Remove(value); }
		}
	}
}

namespace On.Watcher
{
	public static class WarpPoint
	{
		public delegate void orig_ctor(global::Watcher.WarpPoint self, global::Room room, global::PlacedObject placedObject);
		public delegate void hook_ctor(orig_ctor orig, global::Watcher.WarpPoint self, global::Room room, global::PlacedObject placedObject);
		internal static readonly HookList<orig_ctor> _ctor = new((self, room, placedObject) => self.orig_ctor(room, placedObject));
		public static event hook_ctor ctor { add => _ctor.Add(value); remove => _ctor.Remove(value); }
	}
}

namespace On.DevInterface
{
	public static class ObjectsPage
	{
		public delegate void orig_CreateObjRep(global::DevInterface.ObjectsPage self, global::PlacedObject.Type tp, global::PlacedObject pObj);
		public delegate void hook_CreateObjRep(orig_CreateObjRep orig, global::DevInterface.ObjectsPage self, global::PlacedObject.Type tp, global::PlacedObject pObj);
		internal static readonly HookList<orig_CreateObjRep> _CreateObjRep = new((self, tp, pObj) => self.orig_CreateObjRep(tp, pObj));
		public static event hook_CreateObjRep CreateObjRep { add => _CreateObjRep.Add(value); remove => _CreateObjRep.Remove(value); }
		public delegate global::DevInterface.ObjectsPage.DevObjectCategories orig_DevObjectGetCategoryFromPlacedType(global::DevInterface.ObjectsPage self, global::PlacedObject.Type type);
		public delegate global::DevInterface.ObjectsPage.DevObjectCategories hook_DevObjectGetCategoryFromPlacedType(orig_DevObjectGetCategoryFromPlacedType orig, global::DevInterface.ObjectsPage self, global::PlacedObject.Type type);
		internal static readonly HookList<orig_DevObjectGetCategoryFromPlacedType> _DevObjectGetCategoryFromPlacedType = new((self, type) => self.orig_DevObjectGetCategoryFromPlacedType(type));
		public static event hook_DevObjectGetCategoryFromPlacedType DevObjectGetCategoryFromPlacedType { add => _DevObjectGetCategoryFromPlacedType.Add(value); remove => _DevObjectGetCategoryFromPlacedType.Remove(value); }
	}
}

namespace On.ArenaBehaviors
{
	public static class SandboxEditor
	{
		public static class StayOutOfTerrainIcon
		{
			public delegate bool orig_AllowedTile(global::ArenaBehaviors.SandboxEditor.StayOutOfTerrainIcon self, Vector2 tst);
			public delegate bool hook_AllowedTile(orig_AllowedTile orig, global::ArenaBehaviors.SandboxEditor.StayOutOfTerrainIcon self, Vector2 tst);
			internal static readonly HookList<orig_AllowedTile> _AllowedTile = new((self, tst) => self.orig_AllowedTile(tst));
			public static event hook_AllowedTile AllowedTile { add => _AllowedTile.Add(value); remove => _AllowedTile.Remove(value); }
		}
	}
}

namespace On.MoreSlugcats
{
	public static class SlugNPCAI
	{
		public delegate global::MoreSlugcats.SlugNPCAI.Food orig_GetFoodType(global::MoreSlugcats.SlugNPCAI self, global::PhysicalObject food);
		public delegate global::MoreSlugcats.SlugNPCAI.Food hook_GetFoodType(orig_GetFoodType orig, global::MoreSlugcats.SlugNPCAI self, global::PhysicalObject food);
		internal static readonly HookList<orig_GetFoodType> _GetFoodType = new((self, food) => self.orig_GetFoodType(food));
		public static event hook_GetFoodType GetFoodType { add => _GetFoodType.Add(value); remove => _GetFoodType.Remove(value); }
		public delegate void orig_AteFood(global::MoreSlugcats.SlugNPCAI self, global::PhysicalObject food);
		public delegate void hook_AteFood(orig_AteFood orig, global::MoreSlugcats.SlugNPCAI self, global::PhysicalObject food);
		internal static readonly HookList<orig_AteFood> _AteFood = new((self, food) => self.orig_AteFood(food));
		public static event hook_AteFood AteFood { add => _AteFood.Add(value); remove => _AteFood.Remove(value); }
	}
}

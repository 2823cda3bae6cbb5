// Small working replacement for the Fisobs item library: Content.Register makes each fisob's item real in the
// game through its hooks. Its ItemProperties decide grabbing, throwing, nourishment and scavenger scores, its
// unlocks join the sandbox with its icon, and its Parse builds the item the sandbox spawns.
using System.Collections.Generic;
using System.Linq;
using Fisobs.Items;
using Fisobs.Properties;
using Fisobs.Sandbox;
using UnityEngine;

namespace Fisobs.Core
{
	public static class Content
	{
		static readonly Dictionary<string, Fisob> fisobs = new();

		public static void Register(params Fisob[] content)
		{
			if (fisobs.Count == 0)
			{
				AddHooks();
			}
			foreach (Fisob fisob in content)
			{
				fisobs[fisob.Type.value] = fisob;
				MultiplayerUnlocks.ItemUnlockList.AddRange(fisob.SandboxUnlocks.Select(unlock => unlock.Type));
			}
		}

		static Fisob FisobOf(AbstractPhysicalObject.AbstractObjectType type) => type != null && fisobs.TryGetValue(type.value, out Fisob fisob) ? fisob : null;
		static ItemProperties PropertiesOf(object obj) => obj is PhysicalObject item ? FisobOf(item.abstractPhysicalObject?.type)?.Properties(item) : null;

		static void AddHooks()
		{
			On.Player.Grabability += (orig, self, obj) =>
			{
				Player.ObjectGrabability grabability = orig(self, obj);
				PropertiesOf(obj)?.Grabability(self, ref grabability);
				return grabability;
			};
			On.Player.IsObjectThrowable += (orig, self, obj) =>
			{
				bool throwable = orig(self, obj);
				PropertiesOf(obj)?.Throwable(self, ref throwable);
				return throwable;
			};
			On.Player.NourishmentOfObjectEaten += (orig, self, eatenObject) =>
			{
				int quarterPips = orig(self, eatenObject);
				PropertiesOf(eatenObject)?.Nourishment(self, ref quarterPips);
				return quarterPips;
			};
			On.Scavenger.CollectScore += (orig, self, obj) =>
			{
				int score = orig(self, obj);
				PropertiesOf(obj)?.ScavCollectScore(self, ref score);
				return score;
			};
			On.Scavenger.WeaponScore += (orig, self, obj, pickupDropInsteadOfWeaponSelection) =>
			{
				int score = orig(self, obj, pickupDropInsteadOfWeaponSelection);
				if (pickupDropInsteadOfWeaponSelection)
				{
					PropertiesOf(obj)?.ScavWeaponPickupScore(self, ref score);
				}
				else
				{
					PropertiesOf(obj)?.ScavWeaponUseScore(self, ref score);
				}
				return score;
			};
			On.ItemSymbol.SpriteNameForItem += (orig, itemType, intData) => FisobOf(itemType)?.Icon.SpriteName(intData) ?? orig(itemType, intData);
			On.ItemSymbol.ColorForItem += (orig, itemType, intData) => FisobOf(itemType)?.Icon.SpriteColor(intData) ?? orig(itemType, intData);
			On.SandboxGameSession.SpawnEntity += (orig, self, placedIconData) =>
			{
				Fisob fisob = FisobOf(placedIconData.data.itemType);
				if (fisob == null)
				{
					orig(self, placedIconData);
					return;
				}
				Room room = self.game.cameras[0].room;
				EntitySaveData saveData = new(placedIconData.ID, room.GetWorldCoordinate(placedIconData.pos));
				AbstractPhysicalObject obj = fisob.Parse(self.game.world, saveData, fisob.SandboxUnlocks.FirstOrDefault(unlock => unlock.Data == placedIconData.data.intData));
				room.abstractRoom.AddEntity(obj);
				obj.RealizeInRoom();
			};
		}
	}

	public abstract class Icon
	{
		public abstract string SpriteName(int data);
		public abstract Color SpriteColor(int data);
	}

	public sealed class SimpleIcon : Icon
	{
		readonly string spriteName;
		readonly Color spriteColor;
		public SimpleIcon(string spriteName, Color spriteColor)
		{
			this.spriteName = spriteName;
			this.spriteColor = spriteColor;
		}
		public override string SpriteName(int data) => spriteName;
		public override Color SpriteColor(int data) => spriteColor;
	}

	public readonly struct EntitySaveData
	{
		public readonly EntityID ID;
		public readonly WorldCoordinate Pos;
		public EntitySaveData(EntityID id, WorldCoordinate pos)
		{
			ID = id;
			Pos = pos;
		}
	}
}

namespace Fisobs.Items
{
	public abstract class Fisob
	{
		public readonly List<SandboxUnlock> SandboxUnlocks = new();
		protected Fisob(AbstractPhysicalObject.AbstractObjectType type) => Type = type;
		public AbstractPhysicalObject.AbstractObjectType Type { get; }
		public Core.Icon Icon { get; set; }
		/// <summary>
		/// Stored but never read in this stub. In Fisobs it adds to the sandbox editor's
		/// performance estimate for each placed copy of the item.
		/// </summary>
		public SandboxPerformanceCost SandboxPerformanceCost { get; set; }

		protected void RegisterUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent = null, int data = 0) => SandboxUnlocks.Add(new SandboxUnlock(type, parent, data));
		public abstract AbstractPhysicalObject Parse(World world, Core.EntitySaveData saveData, SandboxUnlock unlock);
		public virtual ItemProperties Properties(PhysicalObject forObject) => null;
	}
}

namespace Fisobs.Properties
{
	// Each method may change the game's answer for the item.
	public abstract class ItemProperties
	{
		public virtual void Grabability(Player player, ref Player.ObjectGrabability grabability) { }
		public virtual void Throwable(Player player, ref bool throwable) { }
		public virtual void Nourishment(Player player, ref int quarterPips) { }
		public virtual void ScavCollectScore(Scavenger scavenger, ref int score) { }
		public virtual void ScavWeaponPickupScore(Scavenger scav, ref int score) { }
		public virtual void ScavWeaponUseScore(Scavenger scav, ref int score) { }
	}
}

namespace Fisobs.Sandbox
{
	public sealed class SandboxUnlock
	{
		public readonly MultiplayerUnlocks.SandboxUnlockID Type, Parent;
		public readonly int Data;
		public SandboxUnlock(MultiplayerUnlocks.SandboxUnlockID type, MultiplayerUnlocks.SandboxUnlockID parent, int data)
		{
			Type = type;
			Parent = parent;
			Data = data;
		}
	}

	public readonly struct SandboxPerformanceCost
	{
		public readonly float Linear, Exponential;
		public SandboxPerformanceCost(float linear, float exponential)
		{
			Linear = linear;
			Exponential = exponential;
		}
	}
}

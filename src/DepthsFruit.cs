/*
 * Registers the depths fruit as a Fisobs item. The Fisob supplies its sandbox unlock, icon and
 * cost, rebuilds it from save data, and hands out one shared properties object that sets how
 * players and scavengers treat it.
 */
using Fisobs.Core;
using Fisobs.Items;
using Fisobs.Properties;
using Fisobs.Sandbox;
using MoreSlugcats;
using static DangleFruit;

namespace MoreFlora;

internal sealed class DepthsFruitFisob : Fisob
{
	public static readonly MultiplayerUnlocks.SandboxUnlockID DepthsFruitSandbox = new("DepthsFruitSandbox", true);
	private static readonly DepthsFruitProperties properties = new();
	public DepthsFruitFisob() : base(AbstractObjectType.DepthsFruit)
	{
		SandboxPerformanceCost = new SandboxPerformanceCost(0.35f, 0f);
		Icon = new SimpleIcon("DepthsFruitIcon", RainWorld.SaturatedGold);

		RegisterUnlock(DepthsFruitSandbox, parent: null, 0);
	}
	public override AbstractPhysicalObject Parse(World world, EntitySaveData saveData, SandboxUnlock unlock)
	{
		// Built as an ordinary abstract dangle fruit, then retyped so that IsDepthsFruit and the
		// slugpup hooks match it.
		AbstractDangleFruit fruit = new(world, null, saveData.Pos, saveData.ID, -1, -1, false, null);
		fruit.type = AbstractObjectType.DepthsFruit;
		return fruit;
	}
	public override ItemProperties Properties(PhysicalObject forObject) => properties;
}

internal sealed class DepthsFruitProperties : ItemProperties
{
	public override void Throwable(Player player, ref bool throwable)
	{
		throwable = true;
	}
	public override void ScavCollectScore(Scavenger scavenger, ref int score)
	{
		// Scavengers score it zero for collecting and for picking it up or using it as a weapon.
		score = 0;
	}
    public override void ScavWeaponPickupScore(Scavenger scav, ref int score)
    {
        score = 0;
    }
	public override void ScavWeaponUseScore(Scavenger scav, ref int score)
    {
        score = 0;
    }
	public override void Nourishment(Player player, ref int quarterPips)
    {
        base.Nourishment(player, ref quarterPips);
        // Halves the base nourishment with integer division, but never below one quarter pip: 4
        // becomes 2, and 1 stays 1.
        quarterPips = UnityEngine.Mathf.Max(quarterPips / 2, 1);
    }
	public override void Grabability(Player player, ref Player.ObjectGrabability grabability)
	{
		grabability = Player.ObjectGrabability.OneHand;
	}
}

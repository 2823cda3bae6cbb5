/*
 * Registers the walnut shell item type with Fisobs, along with its sandbox unlock, icon colour and
 * performance cost. Saved shells are rebuilt as consumables, and every shell shares one
 * WalnutShellProperties instance.
 */
using Fisobs.Core;
using Fisobs.Items;
using UnityEngine;
using DevInterface;
using Fisobs.Sandbox;
using Fisobs.Properties;
using MoreSlugcats;
using RWCustom;

namespace MoreFlora;

internal sealed class WalnutShellFisob : Fisob
{
    private static readonly WalnutShellProperties properties = new();
    public static readonly MultiplayerUnlocks.SandboxUnlockID WalnutSandbox = new("WalnutSandbox", true);

    public WalnutShellFisob() : base(AbstractObjectType.WalnutShell)
    {
        Icon = new SimpleIcon("WalnutShellIcon", Custom.HSL2RGB(29f / 360f, 0.65f, 0.39f));
        SandboxPerformanceCost = new SandboxPerformanceCost(0.35f, 0f);
        RegisterUnlock(WalnutSandbox);
    }

    public override AbstractPhysicalObject Parse(World world, EntitySaveData saveData, SandboxUnlock unlock)
    {
        // The two -1 values leave no placed-object index, so WalnutShell.PlaceInRoom anchors the
        // shell at its tile's middle.
        return new AbstractConsumable(world, AbstractObjectType.WalnutShell, null, saveData.Pos, saveData.ID, -1, -1, null);
    }

    public override ItemProperties? Properties(PhysicalObject forObject) => properties;
}

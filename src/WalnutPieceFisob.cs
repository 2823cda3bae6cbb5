/*
 * Registers the walnut piece item type with Fisobs, giving it a tinted sandbox icon and a
 * performance cost. It rebuilds saved pieces as plain abstract objects from their stored position
 * and ID. Every piece shares one WalnutPieceProperties instance.
 */
using Fisobs.Core;
using Fisobs.Items;
using UnityEngine;
using DevInterface;
using Fisobs.Sandbox;
using Fisobs.Properties;
using RWCustom;

namespace MoreFlora;

internal sealed class WalnutPieceFisob : Fisob
{
    private static readonly WalnutPieceProperties properties = new();

    public WalnutPieceFisob() : base(AbstractObjectType.WalnutPiece)
    {
        SandboxPerformanceCost = new SandboxPerformanceCost(0.35f, 0f);
        Icon = new SimpleIcon("WalnutPieceIcon", Custom.HSL2RGB(1 / 7.5f, 0.39f, 0.8f));
    }

    public override AbstractPhysicalObject Parse(World world, EntitySaveData saveData, SandboxUnlock unlock)
    {
        return new AbstractPhysicalObject(world, AbstractObjectType.WalnutPiece, null, saveData.Pos, saveData.ID);
    }

    public override ItemProperties? Properties(PhysicalObject forObject) => properties;
}

/*
 * Item rules for walnut pieces: players can carry one in a single hand and throw it. Scavengers
 * score it zero for collecting, for picking up as a weapon and for using as one.
 */
using Fisobs.Properties;
using UnityEngine;

namespace MoreFlora;

sealed class WalnutPieceProperties : ItemProperties
{
    public override void Throwable(Player player, ref bool throwable) => throwable = true;

    public override void ScavCollectScore(Scavenger scavenger, ref int score)
    {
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
    public override void Grabability(Player player, ref Player.ObjectGrabability grabability) => grabability = Player.ObjectGrabability.OneHand;
}

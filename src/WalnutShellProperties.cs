/*
 * Item rules for walnut shells: players cannot grab them, though throwable is set to true.
 * Scavengers give them zero score for collecting, for picking up as a weapon and for using as one.
 */
using Fisobs.Properties;
using UnityEngine;
using MoreSlugcats;

namespace MoreFlora;

sealed class WalnutShellProperties : ItemProperties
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
    public override void Grabability(Player player, ref Player.ObjectGrabability grabability) => grabability = Player.ObjectGrabability.CantGrab;
}

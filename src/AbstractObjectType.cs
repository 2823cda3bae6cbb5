/*
 * Defines the mod's three extra abstract object types, each registered under its name when the
 * class is first used, and lets them be unregistered again later.
 */
using System.Runtime.CompilerServices;

namespace MoreFlora;

public static class AbstractObjectType
{
    public static AbstractPhysicalObject.AbstractObjectType WalnutShell = new("WalnutShell", true);
    public static AbstractPhysicalObject.AbstractObjectType WalnutPiece = new("WalnutPiece", true);

    static public AbstractPhysicalObject.AbstractObjectType DepthsFruit = new("DepthsFruit", true);

    /// <summary>
    /// Each field is nulled right after unregistering, so a second call does nothing.
    /// </summary>
    public static void UnregisterValues()
    {
        if (WalnutShell != null)
        {
            WalnutShell.Unregister();
            WalnutShell = null;
        }
        if (WalnutPiece != null)
        {
            WalnutPiece.Unregister();
            WalnutPiece = null;
        }
        if (DepthsFruit != null)
        {
            DepthsFruit.Unregister();
            DepthsFruit = null;
        }
    }
}

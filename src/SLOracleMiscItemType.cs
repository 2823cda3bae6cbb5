/*
 * Registers two SLOracleBehaviorHasMark.MiscItemType values when the class is first used.
 * UnregisterValues releases each and nulls it, making a second call a no-op.
 */
namespace MoreFlora;

internal class SLOracleMiscItemType
{
	public static SLOracleBehaviorHasMark.MiscItemType WalnutPiece = new("WalnutPiece", true);
	public static SLOracleBehaviorHasMark.MiscItemType DepthsFruit = new("DepthsFruit", true);

	public static void UnregisterValues()
	{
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

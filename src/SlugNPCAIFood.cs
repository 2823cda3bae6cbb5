/*
 * Registers two slugpup food types and hooks slugpup food handling. Walnut pieces are reported as
 * popcorn and depths fruit as not counted, and eating depths fruit lowers the pup's foodReaction.
 */
using MoreSlugcats;

namespace MoreFlora;

public static class SlugNPCAIFood
{
	public static SlugNPCAI.Food Walnut = new("Walnut", true);
	public static SlugNPCAI.Food DepthsFruit = new("DepthsFruit", true);

	public static void UnregisterValues()
	{
		if (Walnut != null)
		{
			Walnut.Unregister();
			Walnut = null;
		}
		if (DepthsFruit != null)
		{
			DepthsFruit.Unregister();
			DepthsFruit = null;
		}
	}
}

internal class SlugNPCAIHooks
{
	public static void OnEnable()
	{
		On.MoreSlugcats.SlugNPCAI.GetFoodType += SlugNPCAI_GetFoodType;
		On.MoreSlugcats.SlugNPCAI.AteFood += SlugNPCAI_AteFood;
	}

	private static void SlugNPCAI_AteFood(On.MoreSlugcats.SlugNPCAI.orig_AteFood orig, SlugNPCAI self, PhysicalObject food)
	{
		// The 80-point drop happens before orig, so the original logic starts from the lowered
		// value.
		if (food.abstractPhysicalObject.type == AbstractObjectType.DepthsFruit) {
			self.foodReaction -= 80;
		}
		orig(self, food);
	}

	private static SlugNPCAI.Food SlugNPCAI_GetFoodType(On.MoreSlugcats.SlugNPCAI.orig_GetFoodType orig, SlugNPCAI self, PhysicalObject food)
	{
		// Walnut pieces are tested by runtime type, but depths fruit by abstract type, since they
		// are DangleFruit objects.
		if (food is WalnutPiece)
		{
			return SlugNPCAI.Food.Popcorn;
		}
		if (food.abstractPhysicalObject.type == AbstractObjectType.DepthsFruit)
		{
			return SlugNPCAI.Food.NotCounted;
		}
		return orig(self, food);
	}
}

/*
 * Registers two PlacedObject.Type values when the class is first used. UnregisterValues releases
 * each one and nulls its field, so a repeat call does nothing.
 */
using DevInterface;
using UnityEngine;

namespace MoreFlora;

public static class PlacedObjectType
{
	public static PlacedObject.Type Walnut = new("Walnut", true);
	public static PlacedObject.Type DepthsFruit = new("DepthsFruit", true);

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

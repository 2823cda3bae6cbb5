/*
 * Checks what loading and unloading the mod does. OnModsInit must load both atlases once, with
 * every sprite the mod draws, and register the new item types. Disabling mods must remove the
 * mod's extended enum values only when this mod is among them. The disabling test runs in a
 * separate assembly load context, so that the values registered in the default context stay for
 * the other tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using MoreFlora;
using MoreSlugcats;
using Xunit;

public class LoadTests
{
	[Fact]
	public void LoadingHooksTheGameAndLoadsEveryDrawnSpriteOnce()
	{
		// Walnut shells and icons, WalnutFoodA and B 0 to 2, the half and bit sprites 0 and 1, and
		// DepthsFruitA and B 0 to 4.
		string[] drawn = new[] { "WalnutShell0", "WalnutShell1", "WalnutShellIcon", "WalnutPieceIcon", "DepthsFruitIcon" }
			.Concat(new[] { "FoodA", "FoodB" }.SelectMany(s => Enumerable.Range(0, 3).Select(i => "Walnut" + s + i)))
			.Concat(new[] { "HalfA", "HalfB", "BitA", "BitB", "BitC" }.SelectMany(s => Enumerable.Range(0, 2).Select(i => "Walnut" + s + i)))
			.Concat(new[] { "A", "B" }.SelectMany(s => Enumerable.Range(0, 5).Select(i => "DepthsFruit" + s + i))).ToArray();
		Play.RainWorld.OnModsInit();
		// Assert.All fails here only if GetElementWithName throws for a name.
		Assert.All(drawn, name => Futile.atlasManager.GetElementWithName(name));
		// The exact list also shows that each atlas is loaded once.
		Assert.Equal(new[] { "atlases/Walnut", "atlases/DepthsFruit" }, Futile.atlasManager.loadedAtlases);
		Assert.True(AbstractConsumable.IsTypeConsumable(AbstractObjectType.WalnutShell));
		Assert.Equal("WalnutPieceIcon", ItemSymbol.SpriteNameForItem(AbstractObjectType.WalnutPiece, 0));
	}

	sealed class FreshLoad : AssemblyLoadContext
	{
		/// <summary>
		/// Loads these four assemblies anew from the output folder, so their static state is apart
		/// from the default context's. Returning null leaves every other assembly to the default
		/// context.
		/// </summary>
		protected override Assembly Load(AssemblyName name) =>
			name.Name is "MoreFlora" or "Stubs" or "Example" or "Tests" ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
	}

	// Runs in a load of its own, so that the values it unregisters stay registered for the other tests.
	public static int[] DisableAnotherModThenThisOneTwice()
	{
		RainWorld rainWorld = Host.Load();
		// The game touches these as it plays.
		_ = (PlacedObjectType.Walnut, SLOracleMiscItemType.WalnutPiece, SlugNPCAIFood.Walnut);
		// Counts the names this mod adds across the four enum value lists; nine while it is
		// loaded.
		int Registered() => new[] { AbstractPhysicalObject.AbstractObjectType.values, PlacedObject.Type.values, SLOracleBehaviorHasMark.MiscItemType.values, SlugNPCAI.Food.values }
			.Sum(values => values.Count(v => v is "WalnutShell" or "WalnutPiece" or "DepthsFruit" or "Walnut"));
		int before = Registered();
		// The expected counts show that another mod's id leaves all nine, the active mods remove
		// them, and this mod's id again finds none left.
		rainWorld.OnModsDisabled(new[] { new ModManager.Mod { id = "someone.else" } });
		int afterOther = Registered();
		rainWorld.OnModsDisabled(ModManager.ActiveMods.ToArray());
		int afterOwn = Registered();
		rainWorld.OnModsDisabled(new[] { new ModManager.Mod { id = "norvidor.moreflora" } });
		return new[] { before, afterOther, afterOwn, Registered() };
	}

	[Fact]
	public void DisablingThisModUnregistersItsValuesOnceAndAnotherModLeavesThem()
	{
		// The test assembly is loaded again in FreshLoad and the static method is called by
		// reflection, so the counts come from that separate copy.
		Assembly tests = new FreshLoad().LoadFromAssemblyName(typeof(LoadTests).Assembly.GetName());
		object counts = tests.GetType(nameof(LoadTests)).GetMethod(nameof(DisableAnotherModThenThisOneTwice)).Invoke(null, null);
		Assert.Equal(new[] { 9, 9, 0, 0 }, (int[])counts);
	}
}

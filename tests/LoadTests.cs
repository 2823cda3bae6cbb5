using System.Linq;
using MoreFlora;
using Xunit;

public class LoadTests
{
	[Fact]
	public void LoadingHooksTheGameAndLoadsEveryDrawnSpriteOnce()
	{
		string[] drawn = new[] { "WalnutShell0", "WalnutShell1", "WalnutShellIcon", "WalnutPieceIcon", "DepthsFruitIcon" }
			.Concat(new[] { "FoodA", "FoodB" }.SelectMany(s => Enumerable.Range(0, 3).Select(i => "Walnut" + s + i)))
			.Concat(new[] { "HalfA", "HalfB", "BitA", "BitB", "BitC" }.SelectMany(s => Enumerable.Range(0, 2).Select(i => "Walnut" + s + i)))
			.Concat(new[] { "A", "B" }.SelectMany(s => Enumerable.Range(0, 5).Select(i => "DepthsFruit" + s + i))).ToArray();
		Play.RainWorld.OnModsInit();
		Assert.All(drawn, name => Futile.atlasManager.GetElementWithName(name));
		Assert.Equal(new[] { "atlases/Walnut", "atlases/DepthsFruit" }, Futile.atlasManager.loadedAtlases);
		Assert.True(AbstractConsumable.IsTypeConsumable(AbstractObjectType.WalnutShell));
		Assert.Equal("WalnutPieceIcon", ItemSymbol.SpriteNameForItem(AbstractObjectType.WalnutPiece, 0));
	}
}

/*
 * Checks how the oracle's item talk and a pup's food handling treat the mod's walnut piece and
 * depths fruit, next to an ordinary dangle fruit from the same room built by Play.FruitRoom.
 */
using System.Linq;
using MoreFlora;
using MoreSlugcats;
using Xunit;

public class CommentTests
{
	[Fact]
	public void MoonNamesTheItemsAndSaysTheirLinesAfterTheRepeatLine()
	{
		(Room room, DangleFruit depths, DangleFruit ordinary) = Play.FruitRoom();
		PhysicalObject piece = Play.Spawn(room, Play.Item(room, AbstractObjectType.WalnutPiece, 4, 1));
		SLOracleBehaviorHasMark moon = new();
		// Each item's MiscItemType value names it, so the depths fruit is told apart from the
		// ordinary fruit although both are DangleFruit objects.
		Assert.Equal(new[] { "WalnutPiece", "DepthsFruit", "DangleFruit" }, new[] { piece, depths, ordinary }.Select(item => moon.TypeOfMiscItem(item).value));
		string[] Lines(SLOracleBehaviorHasMark.MiscItemType item) =>
			new SLOracleBehaviorHasMark.MoonConversation(Conversation.ID.Moon_Misc_Item, moon, item).events.Cast<Conversation.TextEvent>().Select(e => e.text).ToArray();
		ModManager.MMF = true;
		Assert.StartsWith("This is a walnut!", Assert.Single(Lines(SLOracleMiscItemType.WalnutPiece)));
		// Substring(0, 24) compares only the first 24 characters of each of the two lines, so both
		// lines must be at least that long.
		Assert.Equal(new[] { "Ah... This is a bug pupa", "The concentration is low" }, Lines(SLOracleMiscItemType.DepthsFruit).Select(line => line.Substring(0, 24)));
		moon.isRepeatedDiscussion = true;
		Assert.Equal(moon.AlreadyDiscussedItemString(false), Lines(SLOracleMiscItemType.WalnutPiece)[0]);
		// The repeat line is added only while MMF is on: three depths fruit lines then, and two
		// once MMF is off.
		Assert.Equal(3, Lines(SLOracleMiscItemType.DepthsFruit).Length);
		ModManager.MMF = false;
		Assert.Equal(2, Lines(SLOracleMiscItemType.DepthsFruit).Length);
	}

	[Fact]
	public void PupsCountWalnutAsPopcornAndFeelWorseForDepthsFruit()
	{
		(Room room, DangleFruit depths, DangleFruit ordinary) = Play.FruitRoom();
		PhysicalObject piece = Play.Spawn(room, Play.Item(room, AbstractObjectType.WalnutPiece, 4, 1));
		SlugNPCAI pup = new();
		Assert.Equal(new[] { SlugNPCAI.Food.Popcorn, SlugNPCAI.Food.NotCounted, SlugNPCAI.Food.DangleFruit }, new[] { piece, depths, ordinary }.Select(pup.GetFoodType));
		pup.AteFood(depths);
		Assert.Equal(-80, pup.foodReaction);
		pup.AteFood(ordinary);
		// From -80 the ordinary fruit brings the reaction 15 higher, to -65.
		Assert.Equal(-65, pup.foodReaction);
	}
}

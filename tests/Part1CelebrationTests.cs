using TMPro;
using UnityEngine;
using Xunit;

public class Part1CelebrationTests : Part1Test
{
	static BingoDataController Bingo(out TMP_Text heading)
	{
		var bingo = Part1World.Add<BingoDataController>();
		heading = Part1World.Add<TextMeshProUGUI>(bingo.gameObject);
		Part1World.Set(bingo, "displayHeadingText", heading);
		Part1World.Set(bingo, "displaySubHeadingText", Part1World.Add<TextMeshProUGUI>(bingo.gameObject));
		Part1World.Set(bingo, "plusIcon", new GameObject("Plus"));
		Part1World.Set(bingo, "bingoSheildText", Part1World.Add<TextMeshProUGUI>(bingo.gameObject));
		Part1World.Set(bingo, "bingoSheildSubText", Part1World.Add<TextMeshProUGUI>(bingo.gameObject));
		return bingo;
	}

	[Theory]
	[InlineData(1, "The Firsts are always special.", "first")]
	[InlineData(30, "30th milestone!!", "recurring")]
	[InlineData(50, "It’s a Half century.", "century")]
	[InlineData(31, "", "")]
	public void BronzeBingoHeadingFollowsPlayersBingoCount(int count, string heading, string shareKind)
	{
		// The profile's bingo counters, as a loaded profile holds them.
		typeof(Game).GetField("wowMomentsStr", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, "0$0$0$0");
		Game.WowThirtyPlusBingos = count;
		var bingo = Bingo(out var headingText);

		bingo.Init(BingoTypes.BronzeBingo, 64, "QUIZZES");
		FrameLoop.RunFrame();

		Assert.Equal(heading, headingText.text);
		string share = bingo.GetFacebookShareText();
		if (shareKind == "first") Assert.Equal(Library.Strings.FirstBingoInviteText, share);
		else if (shareKind == "century") Assert.Contains("30", share);
		else if (shareKind == "recurring") Assert.Contains("30", share);
		else Assert.Contains("64", share);
	}
}

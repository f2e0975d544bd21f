/*
 * Builds a BingoDataController with its heading, sub-heading and shield texts assigned by field
 * name. It then checks the bronze bingo heading and share text against the profile's bingo count.
 * Counts of 1, 30 and 50 give special headings; 31 gives none, and its share text falls back to
 * the 64 passed to Init.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class CelebrationTests : FreshStartTest
{
	static BingoDataController Bingo(out TMP_Text heading)
	{
		var bingo = GameWorld.Add<BingoDataController>();
		heading = GameWorld.Add<TextMeshProUGUI>(bingo.gameObject);
		GameWorld.Set(bingo, "displayHeadingText", heading);
		GameWorld.Set(bingo, "displaySubHeadingText", GameWorld.Add<TextMeshProUGUI>(bingo.gameObject));
		GameWorld.Set(bingo, "plusIcon", new GameObject("Plus"));
		GameWorld.Set(bingo, "bingoSheildText", GameWorld.Add<TextMeshProUGUI>(bingo.gameObject));
		GameWorld.Set(bingo, "bingoSheildSubText", GameWorld.Add<TextMeshProUGUI>(bingo.gameObject));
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
		// The count the heading is chosen by.
		Game.WowThirtyPlusBingos = count;
		var bingo = Bingo(out var headingText);

		bingo.Init(BingoTypes.BronzeBingo, 64, "QUIZZES");
		// One frame lets Init's heading be written before it is read.
		FrameLoop.RunFrame();

		Assert.Equal(heading, headingText.text);
		string share = bingo.GetFacebookShareText();
		// The 50 case's share text still carries 30, as the 30 case's does.
		if (shareKind == "first") Assert.Equal(Library.Strings.FirstBingoInviteText, share);
		else if (shareKind == "century") Assert.Contains("30", share);
		else if (shareKind == "recurring") Assert.Contains("30", share);
		else Assert.Contains("64", share);
	}
}

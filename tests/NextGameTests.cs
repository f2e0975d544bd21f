/*
 * Player creates a profile with a private avgWordScore, marks it online by setting a current
 * LastSync, and adds it to the server's random player list. BestMatch builds an inactive
 * NewNextGamePanel, fills its best-match panel, and reads the private result. An online player
 * beats closer offline ones; otherwise the closest score wins, and an empty list falls back to a
 * bot.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class NextGameTests : GameRulesTest
{
	static void Player(string refId, int avgWordScore, bool online)
	{
		var pd = new ProfileData(refId);
		typeof(ProfileData).GetField("avgWordScore", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pd, avgWordScore);
		if (online) pd.LastSync = PSUtil.GetCurrentTimestamp();
		ProfileManager.profileMap[refId] = pd;
		var p = new JSONObject();
		p.AddField("r", refId); p.AddField("fb", ""); p.AddField("n", refId.ToUpper());
		UIController.instance.randomPlayersFromServer.Add(p);
	}

	static BestMatchObj BestMatch()
	{
		var go = new GameObject("NewNextGamePanel");
		go.SetActive(false);
		var panel = go.AddComponent<NewNextGamePanel>();
		panel.SetBestMatchPanel();
		return (BestMatchObj)typeof(NewNextGamePanel).GetField("bestMatchObj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
	}

	[Theory]
	[InlineData(false, "p2")] // all offline: the closest average word score
	[InlineData(true, "p3")]  // an online player comes first
	public void BestMatchIsTheClosestPlayerOnlineFirst(bool p3Online, string expected)
	{
		ProfileManager.GetProfileData("%BOT%");
		UIController.instance.randomPlayersFromServer = new JSONObject(new JSONObject[0]);
		Player("p1", 10, false);
		Player("p2", 2, false);
		// p3's 20 is the furthest score of the three, so it wins only by being online.
		Player("p3", 20, p3Online);

		Assert.Equal(expected, BestMatch().refId);
	}

	[Fact]
	public void BestMatchFallsBackToABot()
	{
		UIController.instance.randomPlayersFromServer = new JSONObject(new JSONObject[0]);
		string refId = BestMatch().refId;

		Assert.True(Util.IsBotRefid(refId), refId);
	}
}

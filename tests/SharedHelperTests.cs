/*
 * Serializes a two-player map and appends a third record that repeats ref id r1. Deserializing
 * keys players by ref id, keeps the first record for a repeated id, and keeps an empty FB id as
 * empty.
 */
using Library;
using System.Collections.Generic;
using Xunit;

public class SharedHelperTests : ServerValuesTest
{
	[Fact]
	public void PlayerListRoundTripsAndKeepsFirstOfDuplicateRefIds()
	{
		var list = new Dictionary<string, PlayerInfo>
		{
			["a"] = new PlayerInfo("Ann", "fb1", "r1"),
			["b"] = new PlayerInfo("Bob", "", "r2"),
		};
		// The appended text follows the serialized record shape name;fbId;refId[*], so it parses
		// like the others and collides on r1.
		string text = PlayerInfo.SerializePlayerInfoList(list) + "Copy;fb9;r1[*]";

		var back = PlayerInfo.DeserializePlayerInfoString(text);

		Assert.Equal(new[] { "r1", "r2" }, back.Keys);
		Assert.Equal("Ann", back["r1"].Name);
		Assert.Equal("fb1", back["r1"].FbId);
		Assert.Equal("", back["r2"].FbId);
	}
}

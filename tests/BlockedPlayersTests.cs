/*
 * Checks the blocked players list that ManageBlockedListPanel builds from three sources: the
 * blocked id set, the profile map and the block reason map. Only ids with a known profile get a
 * row, each copied from an inactive UnblockPanel prefab.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BlockedPlayersTests : ServerValuesTest
{
	[Fact]
	public void BlockedListShowsOneRowPerKnownPlayerWithReasonAndNoDividerAfterTheLast()
	{
		ServerValues.Controller();
		new GameObject("LoadImage").AddComponent<LoadImage>();
		// Three ids are blocked but only two have profiles, so two rows are expected. The static
		// set is emptied again at the end so later tests see no blocked ids.
		PrivateFields.SetStatic(typeof(Game), "blockedRefids", new HashSet<string> { "a1", "ghost", "c3" });
		// A full profile sync has just run, so the unknown id waits for the next one.
		PrivateFields.SetStatic(typeof(ProfileManager), "lastSyncTime", PSUtil.GetCurrentTimestamp());
		Game.BlockedRidsSpamOptionMap = new Dictionary<string, int> { ["a1"] = 1 };
		foreach (var (id, name) in new[] { ("a1", "Ann Lee"), ("c3", "Cid Roe") })
			ProfileManager.profileMap[id] = new ProfileData(id) { Name = name };
		var row = new GameObject("UnblockRow");
		row.SetActive(false);
		var unblock = row.AddComponent<UnblockPanel>();
		TMP_Text Text(string n) { var t = new GameObject(n).AddComponent<TextMeshProUGUI>(); t.transform.SetParent(row.transform); return t; }
		unblock.oppName = Text("Name"); unblock.blockReason = Text("Reason"); unblock.nameLetter = Text("Letter");
		unblock.playerImage = new GameObject("Pic").AddComponent<Image>();
		unblock.playerImage.transform.SetParent(row.transform);
		unblock.divider = new GameObject("Divider");
		unblock.divider.transform.SetParent(row.transform);
		var panel = new GameObject("ManageBlockedListPanel").AddComponent<ManageBlockedListPanel>();
		panel.panelContainer = new GameObject("Rows").transform;
		panel.unblockPrefab = row;

		panel.Initialize(1);

		var rows = panel.panelContainer.GetComponentsInChildren<UnblockPanel>().ToList();
		// Rows show only the first word of the profile name. Reason code 1 gives the inappropriate
		// picture text, and only the last row hides its divider.
		Assert.Equal(new[] { "Ann", "Cid" }, rows.Select(r => r.oppName.text));
		Assert.Equal("INAPPROPRIATE PICTURE", rows[0].blockReason.text);
		Assert.True(rows[0].divider.activeSelf);
		Assert.False(rows[1].divider.activeSelf);
		PrivateFields.SetStatic(typeof(Game), "blockedRefids", new HashSet<string>());
	}
}

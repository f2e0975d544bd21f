/*
 * Builds a badge screen by hand the way its prefab holds it, then checks how completed quest ids
 * become badge slots. BadgeCase sets the completed list, writes the atlas file and wires every
 * field while the object is inactive. It activates the object only at the end, so the screen's
 * startup code runs once with everything in place.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BadgesTests : FreshStartTest
{
	static GameObject Slot(string name)
	{
		var slot = new GameObject(name, typeof(RectTransform));
		slot.AddComponent<Image>();
		slot.AddComponent<Button>();
		GameWorld.Add<TextMeshProUGUI>(slot, "Date");
		return slot;
	}

	/// <summary>The badge case as its prefab holds it: three slots in the list, a slot prefab for more.</summary>
	static BadgeScreen BadgeCase(string questsCompleted)
	{
		GameWorld.UI();
		// The beginner's badge comes from the badge atlas in the popup bundle.
		string bundle = Path.Combine(Application.streamingAssetsPath, "popupassetbundle");
		Directory.CreateDirectory(bundle);
		File.WriteAllText(Path.Combine(bundle, "BadgeAtlas.spriteatlas"), "q0\n");
		GameWorld.Add<WeeklyQuests>();
		Game.QuestsCompleted = questsCompleted;
		var go = new GameObject("BadgeScreen", typeof(RectTransform));
		go.SetActive(false);
		var screen = go.AddComponent<BadgeScreen>();
		screen.badgeListContent = GameWorld.Add<RectTransform>(go, "List").gameObject;
		for (int i = 0; i < 3; i++) Slot("Slot" + i).transform.SetParent(screen.badgeListContent.transform, false);
		screen.badgePrefab = Slot("SlotPrefab");
		screen.currentQuestPanel = GameWorld.Add<RectTransform>(GameWorld.Add<RectTransform>(go, "QuestRow").gameObject, "QuestPanel").gameObject;
		screen.badgeCollectionPanel = GameWorld.Add<RectTransform>(go, "Collection").gameObject;
		screen.badgeCountTitle = GameWorld.Add<TextMeshProUGUI>(go, "Count");
		go.SetActive(true);
		return screen;
	}

	[Fact]
	public void BadgeCaseListsCompletedQuestsNewestFirstAddingRowsOfThree()
	{
		// The list has four ids, because the trailing comma adds none, so the count reads 4. With
		// three slots already listed, one more row of three is added, giving 6. Ids are placed
		// newest first, so id 0, the beginner's badge, sits at index 3.
		var screen = BadgeCase("0,12,15,18,");
		var slots = screen.badgeListContent.transform;

		Assert.Equal("4", screen.badgeCountTitle.text);
		Assert.Equal(6, slots.childCount);
		// The beginner's badge, completed first, is shown last, dated with the account's creation.
		Assert.NotNull(slots.GetChild(3).GetComponent<Image>().sprite);
		Assert.True(slots.GetChild(3).GetChild(0).gameObject.activeSelf);
		Assert.False(slots.GetChild(0).GetChild(0).gameObject.activeSelf);
		Assert.False(screen.currentQuestPanel.transform.parent.gameObject.activeSelf);
	}

	[Fact]
	public void DownloadedBadgeGoesToItsQuestsSlot()
	{
		var screen = BadgeCase("0,12,15,18,");
		var sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);

		// The download for id 18 must land on slot 0, where the newest badge sits. It must leave
		// the beginner's badge at slot 3 untouched.
		GameEvents.RaiseSuccessfullBadgeDownload(18, sprite);

		var slots = screen.badgeListContent.transform;
		Assert.Same(sprite, slots.GetChild(0).GetComponent<Image>().sprite);
		Assert.NotSame(sprite, slots.GetChild(3).GetComponent<Image>().sprite);
	}
}

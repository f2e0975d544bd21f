using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using Xunit;

public class PopupsTests : FreshStartTest
{
	[Fact]
	public void CharityAppealCountsItsViewsAndClosesAfterDonateTap()
	{
		GameWorld.UI();
		var popup = GameWorld.Add<CharityPopup>();
		GameWorld.Set(popup, "panel", new GameObject("Panel", typeof(RectTransform)));
		GameWorld.Set(popup, "overlay", GameWorld.Add<WELRERENImage>(popup.gameObject, "Overlay"));
		int views = LocalSessionDataManager.CharityPopupShownCounter;
		LocalSessionDataManager.CovidCharityDonateButtonTapped = false;

		popup.Initialize();
		FrameLoop.Run(60);
		popup.DonateButtonClicked();
		FrameLoop.Run(60);

		Assert.Equal(views + 1, LocalSessionDataManager.CharityPopupShownCounter);
		Assert.True(LocalSessionDataManager.CovidCharityDonateButtonTapped);
		Assert.True(popup == null || !popup.gameObject.activeInHierarchy);
	}

	[Fact]
	public void PrivacyDataSharingDialogIsRecordedAsSeenOnceShown()
	{
		GameWorld.UI();
		var popup = GameWorld.Add<CCPAv3DataSharingPopup>();
		GameWorld.Set(popup, "panel", GameWorld.Add<RectTransform>(popup.gameObject, "Panel"));
		GameWorld.Set(popup, "blackOverlay", GameWorld.Add<Image>(popup.gameObject, "Overlay"));
		Game.CcpaOptOutDialogSeen = false;

		popup.Initialize();
		FrameLoop.Run(60);

		Assert.True(Game.CcpaOptOutDialogSeen);
	}

	[Fact]
	public void WordRevealPopupLaysOutEachWordAsUppercaseTiles()
	{
		GameWorld.Scene();
		var tile = new GameObject("Tile", typeof(RectTransform));
		GameWorld.Add<TextMeshProUGUI>(tile, "Letter");
		var go = new GameObject("AlliancePopup");
		go.SetActive(false);
		var popup = go.AddComponent<AlliancePowerupMiniPopup>();
		popup.tileImage = tile;
		popup.wordContainerA = GameWorld.Add<RectTransform>(go, "A");
		popup.wordContainerB = GameWorld.Add<RectTransform>(go, "B");
		popup.wordContainerC = GameWorld.Add<RectTransform>(go, "C");
		popup.wordA = "word";
		popup.wordB = "tag";

		go.SetActive(true);

		string Letters(RectTransform c) => string.Concat(Enumerable.Range(0, c.childCount).Select(i => c.GetChild(i).GetChild(0).GetComponent<TMP_Text>().text));
		Assert.Equal("WORD", Letters(popup.wordContainerA));
		Assert.Equal("TAG", Letters(popup.wordContainerB));
		Assert.Equal(0, popup.wordContainerC.childCount);
		Assert.Equal(200f, popup.wordContainerA.GetChild(0).GetComponent<RectTransform>().anchoredPosition.x);
		Assert.Equal(240f, popup.wordContainerB.GetChild(0).GetComponent<RectTransform>().anchoredPosition.x);
	}
}

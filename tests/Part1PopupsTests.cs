using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using Xunit;

public class Part1PopupsTests : Part1Test
{
	[Fact]
	public void CharityAppealCountsItsViewsAndClosesAfterDonateTap()
	{
		Part1World.UI();
		var popup = Part1World.Add<CharityPopup>();
		Part1World.Set(popup, "panel", new GameObject("Panel", typeof(RectTransform)));
		Part1World.Set(popup, "overlay", Part1World.Add<WELRERENImage>(popup.gameObject, "Overlay"));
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
		Part1World.UI();
		var popup = Part1World.Add<CCPAv3DataSharingPopup>();
		Part1World.Set(popup, "panel", Part1World.Add<RectTransform>(popup.gameObject, "Panel"));
		Part1World.Set(popup, "blackOverlay", Part1World.Add<Image>(popup.gameObject, "Overlay"));
		Game.CcpaOptOutDialogSeen = false;

		popup.Initialize();
		FrameLoop.Run(60);

		Assert.True(Game.CcpaOptOutDialogSeen);
	}

	[Fact]
	public void WordRevealPopupLaysOutEachWordAsUppercaseTiles()
	{
		Part1World.Scene();
		var tile = new GameObject("Tile", typeof(RectTransform));
		Part1World.Add<TextMeshProUGUI>(tile, "Letter");
		var go = new GameObject("AlliancePopup");
		go.SetActive(false);
		var popup = go.AddComponent<AlliancePowerupMiniPopup>();
		popup.tileImage = tile;
		popup.wordContainerA = Part1World.Add<RectTransform>(go, "A");
		popup.wordContainerB = Part1World.Add<RectTransform>(go, "B");
		popup.wordContainerC = Part1World.Add<RectTransform>(go, "C");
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

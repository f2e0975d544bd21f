/*
 * Builds a HowToPlayV3 on an inactive object, wires it, and gives it four navigation dots before
 * switching it on. It then clicks Next three times and checks each slide's header, which panels
 * show, the button label, and which dots carry the highlighted and default colours.
 */
using UnityEngine;
using WELREREN;
using Xunit;

// The tutorial's how-to-play slides: the Next button steps through the four rules, the last one offering DONE.
public class HowToPlaySlidesTests : FreshStartTest
{
	[Fact]
	public void NextStepsThroughTheFourRulesAndTheLastOffersDone()
	{
		GameWorld.Scene();
		GameWorld.Bundle("popupassetbundle");
		var go = new GameObject("HowToPlayV3", typeof(RectTransform));
		// Stays inactive until all four dots are assigned, because Unity defers Awake and OnEnable
		// on an inactive object until it is activated.
		go.SetActive(false);
		var slides = go.AddComponent<HowToPlayV3>();
		GameWorld.Wire(slides);
		slides.navigationDotA = GameWorld.Add<WELRERENImage>(go, "DotA");
		slides.navigationDotB = GameWorld.Add<WELRERENImage>(go, "DotB");
		slides.navigationDotC = GameWorld.Add<WELRERENImage>(go, "DotC");
		slides.navigationDotD = GameWorld.Add<WELRERENImage>(go, "DotD");
		go.SetActive(true);

		Assert.Equal("Cover the center square!", slides.header.text);
		Assert.Equal("NEXT", slides.nextButtonText.text);

		slides.FtueNextClicked();
		Assert.Equal("Words must be connected!", slides.header.text);
		slides.FtueNextClicked();
		Assert.Equal("Cover bonus tiles for higher scores!", slides.header.text);
		Assert.True(slides.info3.activeSelf);
		slides.FtueNextClicked();

		Assert.Equal("Match End!", slides.header.text);
		Assert.False(slides.info3.activeSelf);
		Assert.True(slides.gameBoardText4.activeSelf);
		Assert.Equal("DONE", slides.nextButtonText.text);
		// Only the fourth dot takes highlightedColor and the first falls back to defaultColor;
		// both colours are read from private fields, so the test fixes neither value itself.
		Assert.Equal(slides.navigationDotD.themedColor, GameWorld.Get(slides, "highlightedColor"));
		Assert.Equal(slides.navigationDotA.themedColor, GameWorld.Get(slides, "defaultColor"));
	}
}

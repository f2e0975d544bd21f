using UnityEngine;
using WELREREN;
using Xunit;

// The tutorial's how-to-play slides: the Next button steps through the four rules, the last one offering DONE.
public class HowToPlaySlidesTests : Part1Test
{
	[Fact]
	public void NextStepsThroughTheFourRulesAndTheLastOffersDone()
	{
		Part1World.Scene();
		Part1World.Bundle("popupassetbundle");
		var go = new GameObject("HowToPlayV3", typeof(RectTransform));
		go.SetActive(false);
		var slides = go.AddComponent<HowToPlayV3>();
		Part1World.Wire(slides);
		slides.navigationDotA = Part1World.Add<WELRERENImage>(go, "DotA");
		slides.navigationDotB = Part1World.Add<WELRERENImage>(go, "DotB");
		slides.navigationDotC = Part1World.Add<WELRERENImage>(go, "DotC");
		slides.navigationDotD = Part1World.Add<WELRERENImage>(go, "DotD");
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
		Assert.Equal(slides.navigationDotD.themedColor, Part1World.Get(slides, "highlightedColor"));
		Assert.Equal(slides.navigationDotA.themedColor, Part1World.Get(slides, "defaultColor"));
	}
}

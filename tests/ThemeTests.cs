/*
 * Covers the theme engine and themed text. A text takes its colour from the current theme's
 * palette, and setting currentTheme recolours it, fires themeChanged and stores the theme in
 * PlayerPrefs. The engine restores that saved theme at start and, once seasonal experiments are
 * off, falls back to ThemeWWCurrent within about two seconds of frames. The constructor writes a
 * theme config asset into the streaming popup bundle folder and resets the engine's statics;
 * PutBack resets them again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using WELREREN;
using Xunit;
using ZallaVan;

public class ThemeTests : AppShellTest
{
	public ThemeTests()
	{
		// The loader's bundle cache is nulled before the config asset is written below.
		ObsaRioAssetLoader.Instance._assetBundles = null;
		var bundle = Path.Combine(Application.streamingAssetsPath, "popupassetbundle");
		Directory.CreateDirectory(bundle);
		File.WriteAllText(Path.Combine(bundle, "themeV3Dictionary.asset"),
			"{\"m_Script\":\"WELREREN.WELRERENThemeConfigScriptableObject\",\"theme\":[\"WonderVille\",\"VintageTheme\",\"ChristmasTheme\",\"ThemeWWCurrent\"],\"bundleName\":[\"themewonderville\",\"themevintage\",\"themechristmas\",\"themeww\"]}");
		// Themed texts register here, so a fresh list keeps actions from earlier tests out of the
		// count and out of theme changes.
		WELRERENThemeEngine.themedActions = new List<Action>();
		WELRERENThemeEngine.themeChanged = null;
		WELRERENThemeEngine.currentTheme = WELRERENTheme.ThemeWWCurrent;
	}

	private static Color32 Colour(WELRERENText text) => text.color;

	[Fact]
	public void ThemedTextTakesPaletteColourAndFollowsThemeChange()
	{
		var text = new GameObject("Title").AddComponent<WELRERENText>();
		// This is the palette colour under ThemeWWCurrent, set in the constructor.
		Assert.Equal(new Color32(0, 0, 0, 222), Colour(text));
		int changed = 0;
		WELRERENThemeEngine.themeChanged += () => changed++;

		WELRERENThemeEngine.currentTheme = WELRERENTheme.VintageTheme;

		// The assignment alone triggers all three effects: the recolour, one themeChanged call and
		// the saved selection.
		Assert.Equal(new Color32(255, 255, 255, 255), Colour(text));
		Assert.Equal(1, changed);
		Assert.Equal((int)WELRERENThemes.VintageTheme, PlayerPrefs.GetInt("SELECTED_THEME_V2"));
	}

	[Fact]
	public void TextOffThemeKeepsItsColourAndDestroyedTextLeavesTheEngine()
	{
		var fixedText = new GameObject("Fixed").AddComponent<WELRERENText>();
		// With useTheme off, the text keeps the colour picked by textColor.
		fixedText.useTheme = false;
		fixedText.textColor = WELRERENTextColors.WhiteMax;
		var gone = new GameObject("Gone").AddComponent<WELRERENText>();
		UnityEngine.Object.Destroy(gone.gameObject);
		// Destroy takes effect at the end of a frame, so one frame runs before the theme change.
		FrameLoop.RunFrame();

		WELRERENThemeEngine.currentTheme = WELRERENTheme.VintageTheme;

		Assert.Equal(new Color32(255, 255, 255, 255), Colour(fixedText));
		// Exactly one registered action remains once the destroyed text has left the engine.
		Assert.Single(WELRERENThemeEngine.themedActions);
	}

	[Fact]
	public void EngineRestoresSavedThemeThenFallsBackWhenSeasonalThemesAreOff()
	{
		GameWorld.Experiment("vintage_theme", 0);
		GameWorld.Experiment("christmas_theme", 0);
		PlayerPrefs.SetInt("SELECTED_THEME_V2", 1);
		new GameObject("ThemeEngine").AddComponent<WELRERENThemeEngine>();
		// At start the saved selection is restored even though its experiment is off.
		Assert.Equal(WELRERENThemes.VintageTheme, WELRERENThemeEngine.currentTheme.Theme);

		// At 60 frames per second this is just over two seconds, by which time the engine has
		// fallen back.
		FrameLoop.Run(60 * 2 + 5);

		Assert.Equal(WELRERENThemes.ThemeWWCurrent, WELRERENThemeEngine.currentTheme.Theme);
	}

	protected override void PutBack()
	{
		WELRERENThemeEngine.themeChanged = null;
		WELRERENThemeEngine.currentTheme = WELRERENTheme.ThemeWWCurrent;
		WELRERENThemeEngine.themedActions.Clear();
	}
}

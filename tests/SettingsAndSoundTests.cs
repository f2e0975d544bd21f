/*
 * Checks the sound and sign-in settings. Settings loads the splash scene so that the main atlas is
 * there for the sound icon, then builds the sound row's toggle switch by hand. The sound tests
 * read the saved "SOUND" key, where 1 is on and 0 is off, along with the controller's mute and
 * music state. The last test builds the social login popup from bare objects, checks which sign-in
 * buttons show, and starts a Google sign-in.
 */
using UnityEngine;
using UnityEngine.UI;
using WELREREN;
using Xunit;

public class SettingsAndSoundTests : StateRestoringTest
{
	// The settings popup's sound row as laid out in its prefab: an icon and a toggle switch with a knob. Its icons come from
	// the main atlas, which the host's splash scene asks for as it loads (the login scene it goes on to is left empty here).
	private static SettingsPanel Settings()
	{
		// Points streaming assets at the test output's StreamingAssets folder, so the splash
		// scene's asset loads look there.
		System.Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", System.IO.Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets"));
		// Cleared so that the atlas is loaded by this scene start rather than kept from an earlier
		// test.
		WarsAssetLoader.mainAtlas = null;
		Program.RegisterScenes();
		// An empty login scene at index 1 lets the splash move on without building anything.
		UnityEngine.SceneManagement.SceneManager.Register("LoginScene", 1, () => { });
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		FrameLoop.Run(5);
		var settings = new GameObject("SettingsPanel").AddComponent<SettingsPanel>();
		settings.soundSprite = new GameObject("SoundIcon").AddComponent<Image>();
		var toggle = new GameObject("SoundToggle");
		toggle.AddComponent<WELRERENGradient>();
		var knob = new GameObject("Knob").AddComponent<RectTransform>();
		knob.gameObject.AddComponent<WELRERENGradient>();
		knob.SetParent(toggle.transform);
		settings.soundToggle = toggle.AddComponent<WELRERENToggleSwitch>();
		settings.soundToggle.knob = knob;
		settings.soundToggle.transitionTime = 0.2f;
		settings.soundToggle.OnTrue = new UnityEngine.Events.UnityEvent();
		settings.soundToggle.OnFalse = new UnityEngine.Events.UnityEvent();
		return settings;
	}

	[Fact]
	public void SoundButtonTurnsSoundOffAndBackOn()
	{
		var settings = Settings();
		var sound = SharedFixture.Sound();
		int changed = 0;
		// Counts the controller's state-change callback; the off click and the on click below
		// raise it only once between them.
		SoundController.soundStateChanged = () => changed++;
		Assert.False(sound.soundSource.mute);

		settings.SoundButtonClicked();
		FrameLoop.Run(40);
		Assert.Equal(0, PlayerPrefs.GetInt("SOUND"));
		Assert.True(sound.soundSource.mute);
		Assert.False(settings.soundToggle.state);
		// The icon's sprite comes from the main atlas that Settings loaded.
		Assert.Equal("Sound off", settings.soundSprite.sprite.name);

		settings.SoundButtonClicked();
		FrameLoop.Run(40);
		Assert.Equal(1, PlayerPrefs.GetInt("SOUND"));
		Assert.False(sound.soundSource.mute);
		Assert.True(settings.soundToggle.state);
		Assert.Equal(1, changed);
	}

	[Theory]
	[InlineData(false, 1)]   // first launch: sound on, saved
	[InlineData(true, 0)]    // the player turned it off before: stays off
	public void SoundStartsInTheSavedState(bool savedOff, int expected)
	{
		// Without this the key is absent, and starting the music saves 1.
		if (savedOff) PlayerPrefs.SetInt("SOUND", 0);

		var sound = SharedFixture.Sound();
		sound.PlayBackgroundMusic();

		Assert.Equal(expected, PlayerPrefs.GetInt("SOUND"));
		Assert.Equal(expected == 0, sound.soundSource.mute);
		Assert.Equal(expected == 1, sound.soundSourceBackground.isPlaying);
	}

	[Fact]
	public void TurningSoundOffStopsTheMusic()
	{
		var sound = SharedFixture.Sound();
		sound.PlayBackgroundMusic();
		Assert.True(sound.soundSourceBackground.isPlaying);

		// 0 means sound off, as in the saved key.
		sound.ChangeSoundState(0);

		Assert.False(sound.soundSourceBackground.isPlaying);
	}

	[Fact]
	public void SocialLoginOffersTheServicesNotConnectedAndClosesForASignIn()
	{
		SharedFixture.UIController();
		SharedFixture.Sound();
		new GameObject("AnimationManager").AddComponent<AnimationManager>();
		var popup = new GameObject("SocialLoginsPopup").AddComponent<SocialLoginsPopup>();
		SharedFixture.SetField(popup, "panel", new GameObject("Panel").AddComponent<RectTransform>());
		SharedFixture.SetField(popup, "blackOverlay", new GameObject("Overlay").AddComponent<Image>());
		foreach (var part in new[] { "appleButton", "googleButton", "fbButton", "appleConnected", "googleConnected", "fbConnected" })
			SharedFixture.SetField(popup, part, new GameObject(part));
		GameObject Part(string name) => (GameObject)SharedFixture.GetField(popup, name);

		// With no service connected, both sign-in buttons show and neither connected mark does.
		popup.Initialize();
		FrameLoop.RunFrame();
		Assert.True(Part("fbButton").activeSelf);
		Assert.True(Part("googleButton").activeSelf);
		Assert.False(Part("fbConnected").activeSelf || Part("googleConnected").activeSelf);
		Assert.False(Part("appleButton").activeSelf);   // Apple sign-in only on Apple devices

		popup.GoogleConnect();
		FrameLoop.Run(30);

		// Unity's equality reports a destroyed component as null, which is how the test sees that
		// the popup has closed.
		Assert.True(popup == null);   // the popup closes for the sign-in
	}
}

/*
 * Drives the startup scene. In Awake it picks a quality level from screen size, then serves the
 * main sprite atlas on request, rotates loading tips and records device info and country. The
 * static animationComplete event is the hand-off: Awake subscribes PerformTaskAfterAnimation, and
 * when RaiseOnAnimationComplete fires, LoginScene loads. The lowRes flag set during Awake later
 * chooses between the SD and full atlas in RequestAtlas.
 */
using Library;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Toggle = UnityEngine.UI.Toggle;

public class Scene : MonoBehaviour
{
	const string LOW_LEVEL = "Fastest"; 
	protected bool lowRes;
	private int frequencyMhz;
	public TMPro.TMP_Text tipsText;
	[SerializeField] private GameObject splashAnimationPanel;
	[SerializeField] private GameObject loadingPanel;
	[SerializeField] private Transform screenTransform;

	private int listCount = 0; //Not used anywhere
	int index = 0;
	List<string> choosenList = new List<string>();

	private GameObject animation;

	public static Action animationComplete;

	public static void RaiseOnAnimationComplete()
	{
		if (animationComplete != null)
		{
			animationComplete();
		}
	}
	
	void Awake()
	{
		Debug.Log("Awake Called");
		lowRes = false;
		// HIGH_RES is written first and replaced with LOW_RES only by SetQualityLevel, so the
		// saved value matches the latest check.
		PlayerPrefs.SetString("UI_QUALITY", "HIGH_RES");
		SetQualityLevel();
		PlayerPrefs.Save();
		animationComplete += PerformTaskAfterAnimation;
	}

	void SetQualityLevel()
	{
		int width;
		int height;
		width = Screen.currentResolution.width;
		height = Screen.currentResolution.height;
		frequencyMhz = SystemInfo.processorFrequency;
		// Screens at most 1080 wide and 1280 high switch to the Fastest preset with vsync off.
		// Example: 720x1280 qualifies, 1080x1920 does not.
		if ((width <= 1080) && height <= 1280)
		{
			Debug.Log("shifting to a lower quality");
			string[] strings = QualitySettings.names;
			QualitySettings.SetQualityLevel(Array.IndexOf(strings, LOW_LEVEL), false);
			QualitySettings.vSyncCount = 0;
			PlayerPrefs.SetString("UI_QUALITY", "LOW_RES");
			lowRes = true;
		}
	}

	void OnEnable()
	{
		SpriteAtlasManager.atlasRequested += RequestAtlas;
	}

	void OnDisable()
	{
		SpriteAtlasManager.atlasRequested -= RequestAtlas;
		animationComplete -= PerformTaskAfterAnimation;
		CancelInvoke("UpdateTips");
	}

	void RequestAtlas(string tag, Action<SpriteAtlas> callback)
	{
		// Loaded once into a static field; later requests reuse it whatever tag they ask for.
		if (WarsAssetLoader.mainAtlas == null)
		{
			Debug.Log("Inside request Atlas method");
			if (lowRes)
			{
				Debug.Log("loading low res atlas");
				WarsAssetLoader.mainAtlas = (SpriteAtlas) WarsAssetLoader.LoadAsset(WarsAssetLoader.mainAtlas,
					AssetLoader.AssetTypes.ASSET_TYPE_ATLAS, "SpriteSheet_SD", null);
			}
			else
			{
				Debug.Log("loading high res atlas");
				WarsAssetLoader.mainAtlas = (SpriteAtlas) WarsAssetLoader.LoadAsset(WarsAssetLoader.mainAtlas,
					AssetLoader.AssetTypes.ASSET_TYPE_ATLAS, "SpriteSheet", null);
			}
		}

		callback.Invoke(WarsAssetLoader.mainAtlas);
	}


	void Start()
	{
		Util.CurScreen = 16;
		Track.TrackCounter("device_performance", SystemInfo.deviceModel, "frequency_check", frequencyMhz.ToString(), "", SystemInfo.deviceName, PlayerPrefs.GetString("UI_QUALITY"), "", "");
		
		PSUtil.getAdvertiserId();

		ShowLoadingTips();
		SetCountry();
		// The internal path is saved once, and only when non-empty.
		if (PlayerPrefs.HasKey("INTERNAL_PATH") == false)
		{
			var path = Util.GetInternalPath();
			if (string.IsNullOrEmpty(path) == false)
			{
				PlayerPrefs.SetString("INTERNAL_PATH", path);
				PlayerPrefs.Save();
			}
		}
	}

	void	SetCountry()
	{
		Game.Country = Util.getCountry().ToLower();
	}

	IEnumerator AsynchronousLoad (string scene)
	{
		// Waits one frame, then replaces the current scene.
		yield return null;
		SceneManager.LoadScene (scene, LoadSceneMode.Single);
	}

	void OnApplicationPause (bool pause)
	{
		if (pause)
		{
			// Fires only while the minimize key is absent, so it is sent once, tagged with the
			// current screen number.
			if (!PlayerPrefs.HasKey("minimize"))
			{
				Library.FirebaseEvents.FireFirebaseEvent("minimize" + Util.CurScreen.ToString());
				PlayerPrefs.SetInt("minimize", 1);
				PlayerPrefs.Save();
			}
		}
	}

	void ShowLoadingTips()
	{
		ShowSplashAnimation();
		if (!PlayerPrefs.HasKey("FIRST_LAUNCH"))
		{
			// On first launch choosenList refers to the constant list itself rather than a copy;
			// otherwise both lists are copied into it.
			choosenList = Constants.LOADING_TIPS_LIST_FIRST_LAUNCH;
		}
		else
		{
			foreach (var item in Constants.LOADING_TIPS_LIST_FIRST_LAUNCH)
			{
				choosenList.Add(item);
			}
			foreach (var item in Constants.LOADING_TIPS_LIST)
			{
				choosenList.Add(item);
			}
		}
		PSUtil.Shuffle(choosenList);
		// UpdateTips runs at once and then every interval until OnDisable cancels it.
		InvokeRepeating("UpdateTips", 0f, Constants.LOADING_TIPS_TIME_INTERVAL);
	}

	void ShowSplashAnimation()
	{
		splashAnimationPanel.SetActive(true);
	}

	public void PerformTaskAfterAnimation()
	{
		StartCoroutine(AsynchronousLoad("LoginScene"));
	}

	void UpdateTips()
	{
		// Wraps to the first tip after the last. Example: with 3 tips index goes 0, 1, 2, then
		// back to 0.
		if (index == choosenList.Count) index = 0;
		tipsText.text = choosenList[index];
		index++;
	}
}

/*
 * Shows a popup with one dictionary panel for each word in the map passed as the first Initialize
 * argument. Awake publishes the instance and its game object so panels can hide the screen.
 * OnEnable records a view event. Hiding resumes the game and turns the camera back on when a
 * GameController exists.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class DictionaryMeaningPopup : WellaLor.PopupScreen
{
	[Space]
	[Header("PREFAB REFRENCES")]
	public GameObject dictPanelPrefab;

	[Space]
	[Header("GAMEOBJECT REFRENCES")]
	public Transform container;

	public static DictionaryMeaningPopup instance;

	private Dictionary<string, WordInstance> wordDataMap;

	private GameObject screen;

	public GameObject Screen => screen;

	public override WellaLor.BaseScreen Initialize(params object[] parameters)
	{
		// Without parameters, the map kept from an earlier call is used again.
		if (parameters.Length != 0)
		{
			wordDataMap = (Dictionary<string, WordInstance>)parameters[0];
		}
		_ = wordDataMap.Count;
		int num = 0;
		bool hideCrossButton = false;
		foreach (KeyValuePair<string, WordInstance> wordData in wordDataMap)
		{
			num++;
			GameObject gameObject = UnityEngine.Object.Instantiate(dictPanelPrefab, container);
			// Only the first panel keeps its close button; every later panel is told to remove it.
			if (num > 1)
			{
				hideCrossButton = true;
			}
			GameObject gameObject2 = gameObject;
			gameObject2.GetComponent<DictionaryPanel>().init(wordData.Value.Stripped(), hideCrossButton);
		}
		return base.Initialize(parameters);
	}

	private void Awake()
	{
		instance = this;
		screen = base.gameObject;
	}

	private void OnEnable()
	{
		Track.TrackCounter("dialog", "", "", "meaning", "view");
	}

	public override void DoBeforeHide()
	{
		if (GameController.data != null)
		{
			GameController.data.paused = false;
			GameController.data.ToggleCamera(to: true);
		}
	}
}

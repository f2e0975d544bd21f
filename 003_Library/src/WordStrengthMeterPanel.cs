using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows the panel with the word strength meter. It has a header for invalid words, the words
/// formed joined with "+", and a meter whose lit blocks grow with the score.
/// </summary>
public class WordStrengthMeterPanel : MonoBehaviour
{
	public const int WSM_METER_ON = 1;
	public const int WSM_METER_OFF = 0;
	public const int MIN_TURN_COUNT_TO_SHOW_WSM = 1;

	public const string WSM_METER_VALID_SPRITE = "Valid";
	public const string WSM_METER_INVALID_SPRITE = "Invalid";
	public const string WSM_METER_CLOSE_ICON = "WSM_CloseButton";
	public const string WSM_METER_CLOSE_GREY_ICON = "WSM_CloseButtonGrey";

	private const string INVALID_WORD = "Invalid Word";
	private const string INVALID_WORDS = "Invalid Words";

	private const string IENUMERATOR_PLAY_WSM_ANIMTION = "PlayWSMAnimation";
	/// <summary>
	/// Set in Awake, so it points to the most recently awakened panel.
	/// </summary>
	public static WordStrengthMeterPanel instance;

	[Header("PUBLIC GAMEOBJECT REFERENCES")]
	[Space]
	public GameObject header;
	public GameObject wordMeter;
	public TMP_Text wordsFormedText;
	public TMP_Text headerText;

	private StringBuilder wordsFormedString = new StringBuilder();
	private int strength = 0;
	private int currentScore = 0;
	private bool screenTouched = false;
	private bool isValid = false;
	private GameObject wsmPanel;
	public GameObject WsmPanel
	{
		get
		{
			return wsmPanel;
		}
	}

	private void Awake()
	{
		instance = this;
		wsmPanel = gameObject;
		// Overrides sorting with order 8 so the panel draws above canvases with a lower order.
		GetComponent<Canvas>().overrideSorting = true;
		GetComponent<Canvas>().sortingOrder = 8;
	}

	/// <summary>
	/// Must run before PlayWordStrengthMeterAnimation, which reads the isValid and currentScore
	/// values stored here. An invalid result shows the header, hides the meter, and removes the top
	/// text margin.
	/// </summary>
	public void init(bool isValid, List<string> wordsFormed, int currentScore = 0)
	{
		this.isValid = isValid;
		this.currentScore = currentScore;
		header.SetActive(!isValid);

		//Set Header Text
		if(!isValid)
		{
			// Two or more words get the plural header.
			if (wordsFormed.Count > 1)
			{
				headerText.text = WordStrengthMeterPanel.INVALID_WORDS;
			}
			else
			{
				headerText.text = WordStrengthMeterPanel.INVALID_WORD;
			}
		}

		//Set words formed under the header text
		ShowWordsFormed(wordsFormed);

		//Set wordMeter activeness
		wordMeter.SetActive(isValid);

		//Set top margin of the wordsFormed text
		if (!isValid)
		{
			wordsFormedText.margin = new Vector4(24.0f, 0.0f, 10.0f, 10.0f);
		}
		else
		{
			wordsFormedText.margin = new Vector4(24.0f, 20.0f, 10.0f, 10.0f);
		}

		Track.TrackCounter("dialog", string.Empty, string.Empty, "wsm", "view", "", "", "", "");
	}

	private void ShowWordsFormed(List<string> wordsFormed)
	{
		wordsFormedString.Length = 0;
		for (int i = wordsFormed.Count, j = 0; j < i; j++)
		{
			wordsFormedString.Append(wordsFormed[j]);
			wordsFormedString.Append(" + ");
		}
		// Drops the trailing "+ " but keeps one space, e.g. "CAT + DOG + " becomes "CAT + DOG ".
		// An empty list leaves length 0, so nothing is dropped.
		if (wordsFormedString.Length >= 2)
		{
			wordsFormedString.Length = wordsFormedString.Length - 2;
		}
		wordsFormedText.text = wordsFormedString.ToString();
	}

	/// <summary>
	/// Maps the score to levels 1 to 10. Example: a score of 45 with a max of 100 gives 4.5,
	/// truncated to 4. A score of 5 gives 0, which is raised to 1. A score of 150 is capped at 10.
	/// Invalid results play nothing.
	/// </summary>
	public void PlayWordStrengthMeterAnimation()
	{
		if (isValid)
		{
			//Word strength level
			strength = (int)(((float)currentScore / (float)GameController.data.MaxWordStrengthScore) * 10.0f);
			if (strength == 0)
			{
				strength = 1;
			}
			else if (strength >= 10)
			{
				strength = 10;
			}
			// Started by name, so the constant must match the coroutine's method name exactly.
			StartCoroutine(WordStrengthMeterPanel.IENUMERATOR_PLAY_WSM_ANIMTION);
		}
	}


	/// <summary>
	/// Child 1 of wordMeter holds the blocks. The level is doubled, so level 4 lights 8 blocks, one
	/// every 0.05 seconds, but never more blocks than exist.
	/// </summary>
	private IEnumerator PlayWSMAnimation()
	{
		ResetAnimation();
		strength = strength * 2;
		wordMeter.transform.GetChild(1).gameObject.SetActive(true);
		//Set all WSM meter blocks as per the strength level with a delay of 0.05f between each block
		for (int i = 0; i < wordMeter.transform.GetChild(1).transform.childCount; i++)
		{
			yield return new WaitForSeconds(0.05f);
			if (i < strength)
			{
				wordMeter.transform.GetChild(1).GetChild(i).gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Unity stops coroutines when an object is disabled, so clearing the blocks here keeps a
	/// half-played meter from showing on the next display.
	/// </summary>
	private void OnDisable()
	{
		ResetAnimation();
	}

	private void ResetAnimation()
	{
		for (int i = 0; i < wordMeter.transform.GetChild(1).transform.childCount; i++)
		{
			wordMeter.transform.GetChild(1).GetChild(i).gameObject.SetActive(false);
		}
		wordMeter.transform.GetChild(1).gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the panel only if it is currently active, and resets the WSM icon sprite at the same
	/// time.
	/// </summary>
	public void HideWSMPanel()
	{
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
			WSMIcon.instance.SetWsmIconSprite(false, false);			
		}
	}
}

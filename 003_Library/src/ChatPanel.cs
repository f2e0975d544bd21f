/*
 * Positions the chat UI around the on-screen keyboard and manages the chat input field. Keyboard
 * height arrives in pixels, from the native keyboard listener or from the height already stored on
 * NativeKeyboardManager. It is divided by the gameboard canvas scale factor and applied both as
 * the keyboard spacer's height and as the chat area's vertical offset, so the two always move
 * together. Show and InitializeInputField prepare the input, and disabling the panel clears a
 * first-time chat preference.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using WELREREN;
using AdvancedInputFieldPlugin;
using UnityEngine.UI;

public class ChatPanel : MonoBehaviour
{
	// STATIC REFERENCE
	public static ChatPanel instance;

	#region PUBLIC REFERENCES
	[Space(10)]
	[Header("PUBLIC GAMEOBJECT REFERENCES")]
	public WELRERENInputField welrerenInputField;
	public RectTransform chatArea;
	public RectTransform keyboardArea;
	public ScrollRect chatScrollRect;
	public GameObject ChatScroll;
	#endregion

	#region INTERNAL DATA
	private const float KEYBOARD_DURATION = 0.6f;

	public static System.Action onKeyboardReset;


	public static void RaiseOnKeyboardReset()
	{
		onKeyboardReset?.Invoke();
	}

	/// <summary>
	/// Adding listener for keyboard height change.
	/// </summary>
	void Awake()
	{
		instance = this;
		// The height listener is registered only on a device, or in the editor when the input
		// plugin is set to simulate mobile behaviour.
		if (!Application.isEditor || AdvancedInputFieldPlugin.Settings.SimulateMobileBehaviourInEditor)
			NativeKeyboardManager.AddKeyboardHeightChangedListener(OnKeyboardHeightChanged);
	}

	/// <summary>
	/// Removing listener for keyboard height change.
	/// </summary>
	void OnDestroy()
	{
		NativeKeyboardManager.RemoveKeyboardHeightChangedListener(OnKeyboardHeightChanged);
	}

	int targetDifference = 0;
	bool chatBoxShifted = false;

	int currKeyboardHeight = 0;
	/// <summary>
	/// Callback for keyboard height change.
	/// </summary>
	/// <param name="keyboardHeight">Current keyboard height</param>
	public void OnKeyboardHeightChanged(int keyboardHeight)
	{
		StartCoroutine(ReAdjustKeyboardHeight(keyboardHeight));
	}

	IEnumerator ReAdjustKeyboardHeight(int keyboardHeight)
    {
		// Waits 0.3 s before reading the height and applies it with zero tween duration, so the
		// layout jumps straight to the final size.
		yield return new WaitForSeconds(0.3f);

		Canvas canvas = ScreenManager.GameboardCanvas.GetComponent<Canvas>();

		// Converts screen pixels to canvas units, for example 900 px at a scale factor of 1.5
		// gives 600 units.
		float kbH = keyboardHeight / canvas.scaleFactor;
		keyboardArea.DOSizeDelta(new Vector2(0, kbH), 0);
		chatArea.DOAnchorPosY(kbH, 0);
	}

	public void OnKeyboardOpening()
	{
		// Nothing moves until the keyboard height is known, since there would be no value to
		// animate towards.
		if(NativeKeyboardManager.isKeyboardHeightSet)
		{
			Canvas canvas = ScreenManager.GameboardCanvas.GetComponent<Canvas>();

			float kbH = NativeKeyboardManager.KeyboardHeight / canvas.scaleFactor;
			keyboardArea.DOSizeDelta(new Vector2(0, kbH), KEYBOARD_DURATION);
			chatArea.DOAnchorPosY(kbH, KEYBOARD_DURATION);
		}
	}
	public void OnKeyboardClosing()
	{
		keyboardArea.DOSizeDelta(new Vector2(0, 0), KEYBOARD_DURATION);
		chatArea.DOAnchorPosY(0, KEYBOARD_DURATION);
	}
	#endregion

	#region HANDLER METHODS
	public void InitializeInputField()
	{
		// if opponent is muted or if allow chat popup is visible, dont call Select()
		if (Game.CheckIfPlayerMuted(GameController.currentGame.GetOpponentRefId()) || PSScreenManager.IsTopBaseScreenOfType(typeof(AllowChatPopupV1)))
			return;

		welrerenInputField.Select();
	}
	public void Show()
	{
		// Keeps text filled in by a chat suggestion and clears it otherwise; the flag is reset so
		// that it only applies to one Show.
		if (!GameController.data.chatSuggestionClicked)
		{
			welrerenInputField.text = "";
		}
		GameController.data.chatSuggestionClicked = false;
		
	}
	#endregion

	#region UTILITY METHODS
	public void Scroll()
	{
		// In a ScrollRect, a vertical normalized position of 0 is the bottom, where the latest
		// messages are.
		chatScrollRect.verticalNormalizedPosition = 0;
	}
	#endregion

	private void OnDisable()
	{
        if (PlayerPrefs.HasKey("CHAT_FIRST_TIME"))
        {
            PlayerPrefs.DeleteKey("CHAT_FIRST_TIME");
            PlayerPrefs.Save();
        }
    }
}

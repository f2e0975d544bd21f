/*
 * Runs the block-player confirmation popup. The target comes from an optional ProfileData
 * parameter, or else from the current game's opponent. The confirm button is enabled only while
 * selectedButtonCount is above zero, driven by the event the options raise. Confirming stores a
 * reason in Game.BlockedRidsSpamOptionMap, sends tracking, hides the popup and blocks the user.
 */
using System;
using System.Text;
using WellaLor;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using DG.Tweening;

public class BlockPanel : PopupScreen
{
	private const string CONFRIM_BUTTON_SELECTED_SPRITE = "OvelBtn";
	private const string CONFIRM_BUTTON_DESELECTED_SPRITE = "OvalFull";

	[Space]
	[Header ("PUBLIC GAMEOBJECT REFRENCES")]

	public Button[] blockOptions;
	public TMP_Text title;
    public Button confirmButton;

	[Space]
	[Header ("FOR ANIMATION")]

	public GameObject panel;
	public Image backgroundOverlay;
    private GameObject screen;
    private StringBuilder stringBuilder;
	private ProfileData _data;

	public GameObject Screen{
		get{
			return screen;
		}
	}

	/// <summary>
	/// The count of selected options. It is static, shared with BlockOption, and recounted from
	/// the options' states in DoBeforeHide.
	/// </summary>
	public static int selectedButtonCount = 0;

	/// <summary>
	/// Awake subscribes this panel's handler and OnDestroy removes it, so only live panels react.
	/// </summary>
	public static Action ChangeConfirmButtonStateEvent;

	public static void RaiseChangeConfirmButtonEvent()
	{
		if (ChangeConfirmButtonStateEvent != null) {
			ChangeConfirmButtonStateEvent ();
		}
	}

	/// <summary>
	/// parameters[0], when present, is the ProfileData of the player to block; without it the
	/// current game's opponent is used.
	/// </summary>
	public override BaseScreen Initialize(params System.Object[] parameters)
    {
        if (parameters.Length > 0)
        {
			_data = (ProfileData)parameters[ 0 ];
		}

		title.text = GetBlockPlayerText();
        return base.Initialize(parameters);
    }

    private void Awake()
    {
		ChangeConfirmButtonStateEvent += ChangeConfirmButtonState;
		screen = gameObject;
    }

    private void OnDestroy ()
	{
		ChangeConfirmButtonStateEvent -= ChangeConfirmButtonState;
	}

	private void OnEnable ()
	{
		AnimationManager.Style.AnimateSlideupPopupNew(panel, backgroundOverlay);
		// The confirm button starts non-interactable each time the panel appears.
		confirmButton.interactable = false;
		SendTracking("view");
		title.text = GetBlockPlayerText ();

	}


    private string GetBlockPlayerText ()
	{
		stringBuilder = new StringBuilder ();
		stringBuilder.Append ("Block");
		stringBuilder.Append (" ");

		// Builds "Block <first name>?"; with no data and no current game the name part is left
		// empty.
		if (_data == null){
			if (GameController.currentGame != null)
				stringBuilder.Append (Util.getFirstName (GameController.currentGame.GetOpponentName (), true));
			} else {
				stringBuilder.Append (Util.getFirstName (_data.Name, true));
			}

		stringBuilder.Append ("?");

		return stringBuilder.ToString ();
	}

	public void CloseButtonClicked (bool showChatOptions = true)
	{
		SendTracking("close");
		CheckHide ();
	}

	public override void OutroAnimation (Action outroCallback)
    {
        AnimationManager.Style.CloseSlideupPopupNew(panel, backgroundOverlay).OnComplete(() => outroCallback());
    }

	public override void DoBeforeHide()
	{
		// Recounts from the options' actual states, so the shared count matches what is selected.
		selectedButtonCount = 0;
		for (int i = 0; i < blockOptions.Length; i++)
		{
			if (blockOptions [i].GetComponent<BlockOption> ().CurrentState == BlockOption.STATE_SELECETED)
				selectedButtonCount++;
		}
	}

	public void ConfirmButtonClicked ()
	{
		
		if (!UIController.instance.CheckForInternet ()) {
			UIController.instance.ShowInPlayNotif ("", "noInternet");
			return;
		}

		string refId;
		if (_data == null)
			refId = GameController.currentGame.GetOpponentRefId ();
		else
			refId = _data.RefId;
		string text = String.Empty;
		var enums = GetEnumAsArray ();

		for (int i = 0; i < blockOptions.Length; i++)
		{
			// Only the first selected option, in array order, is recorded; a refId already in the
			// map keeps its earlier reason. When nothing is selected, the tracked reason text
			// stays empty.
			int blockReason = (int) (BlockOption.BLOCK_OPTIONS) enums.GetValue(PSUtil.getRandomIntInRange(0, 2));
			BlockOption blockOption = blockOptions [i].GetComponent<BlockOption> ();

			if (blockOption.CurrentState == BlockOption.STATE_SELECETED)
			{
				blockReason = blockOption.BlockReason;
				// The map is copied, changed and assigned back as a whole.
				Dictionary<string, int> temp = new Dictionary<string, int>( Game.BlockedRidsSpamOptionMap );
				if (!temp.ContainsKey(refId)) {
					temp.Add(refId, blockReason);
				}
				Game.BlockedRidsSpamOptionMap = temp;
				text = blockReason.ToString ();
				break;
			}
		}
		SendTracking("block", text);
		CheckHide ();

		// Without profile data the current game blocks its opponent; otherwise the profile's refId
		// is blocked with the parent transform passed along.
		if (_data == null)
			GameController.data.BlockUser ();
		else {
			GameController.BlockUser (_data.RefId, transform.parent);
		}
	}

	public void ChangeConfirmButtonState ()
	{
		if (selectedButtonCount > 0){
			confirmButton.GetComponent<ButtonController>().ButtonState = ButtonController.BUTTON_STATE.ENABLE;
		} else {
			confirmButton.GetComponent<ButtonController>().ButtonState = ButtonController.BUTTON_STATE.DISABLE;
		}
	}

	/// <summary>
	/// Tracks against the opponent's or the profile's refId; nothing is sent when there is neither
	/// data nor a current game.
	/// </summary>
	private void SendTracking (string track_f = "",string track_g = "")
	{
		if (_data == null) {
			if (GameController.currentGame != null)
				Track.TrackCounter ("dialog", "", "", "block_confirm", track_f, track_g, GameController.currentGame.GetOpponentRefId(), "", "");
		} else {
			Track.TrackCounter ("dialog", "", "", "block_confirm", track_f, track_g, _data.RefId, "", "");
		}

	}

	private System.Array GetEnumAsArray() {
		return Enum.GetValues (typeof(BlockOption.BLOCK_OPTIONS));
	}

	/// <summary>
	/// Unity calls this on both pause and resume, so either one hides the panel.
	/// </summary>
	private void OnApplicationPause (bool pause)
	{
		CheckHide();
	}
}

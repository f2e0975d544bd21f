/*
 * Fills one leaderboard row from a WSLeaderboardData: the player's name and picture, the rank and
 * score text, a coin reward badge, and the row colors. Setup stores the data first because every
 * helper reads _data, then sets the profile, reward, colors and text in that order. The row that
 * belongs to the current user, found by matching refId against UserWrapper.SyncId, gets the opaque
 * highlight colors and a shadow.
 */
using WELREREN;
using TMPro;
using UnityEngine;

public class WsLeaderboardPanel : MonoBehaviour
{

	[SerializeField]
	private WELRERENText rank;

	[SerializeField]
	private WELRERENText name;

	[SerializeField]
	private WELRERENText score;

	[SerializeField]
	private GameObject coinReward;

	[SerializeField]
	private WELRERENImage coinIcon;

	[SerializeField]
	private WELRERENText coinCount;

	[SerializeField]
	private QuestPanelProfileImage profileImage;

	[SerializeField]
	private WELRERENImage panelBackground;

	[SerializeField]
	private WELRERENImage medalCountContainer;

	[SerializeField]
	private UnityEngine.UI.Shadow shadow;

	// coin icon sprite names
	private const string RANK1_COIN_ICON = "Coin stack 6";
	private const string RANK2_COIN_ICON = "Coin stack 3";
	private const string RANK3_COIN_ICON = "Coin stack 2";
	private const string RANK4_COIN_ICON = "Coin stack 1";

	// color codes
	readonly Color32 PANEL_COLOR_ACTIVE = new Color32(246, 241, 201, 255);
	readonly Color32 PANEL_COLOR_INACTIVE = new Color32(255, 255, 255, 40);
	readonly Color32 MEDAL_CONTAINER_COLOR_INACTIVE = new Color32(255, 255, 255, 52);
	readonly Color32 MEDAL_CONTAINER_COLOR_ACTIVE = new Color32(242, 229, 125, 255);
	readonly Color32 PANEL_ACTIVE_TEXT_COLOR = new Color32(0, 0, 0, 178);
	readonly Color32 PANEL_INACTIVE_TEXT_COLOR = new Color32(255, 255, 255, 178);
	readonly Color32 PANEL_GAME_OVER_SCREEN_COLOR = new Color32(188, 102, 123, 255);

	private WSLeaderboardData _data;

	public void Setup(WSLeaderboardData data, bool forGameOverScreen = false)
	{
		_data = data;
		SetupProfile();
		SetupCoinReward();
		SetupPanel(forGameOverScreen);
		SetupData();
	}

	private void SetupPanel(bool forGameOverScreen)
	{
		if (_data.refId.Equals(UserWrapper.SyncId))
		{
			panelBackground.color = PANEL_COLOR_ACTIVE;
			medalCountContainer.color = MEDAL_CONTAINER_COLOR_ACTIVE;
			score.color = PANEL_ACTIVE_TEXT_COLOR;
			rank.color = PANEL_ACTIVE_TEXT_COLOR;
			name.color = PANEL_ACTIVE_TEXT_COLOR;
			shadow.enabled = true;
		}
		else
		{
			// Rows that are not the user's get a solid background on the game over screen and the
			// faint one everywhere else.
			panelBackground.color = forGameOverScreen ? PANEL_GAME_OVER_SCREEN_COLOR : PANEL_COLOR_INACTIVE;
			medalCountContainer.color = MEDAL_CONTAINER_COLOR_INACTIVE;
			score.color = PANEL_INACTIVE_TEXT_COLOR;
			rank.color = PANEL_INACTIVE_TEXT_COLOR;
			name.color = PANEL_INACTIVE_TEXT_COLOR;
			shadow.enabled = false;
		}
	}

	private void SetupData()
	{
		rank.text = _data.rank.ToString();
		score.text = _data.score.ToString();
	}

	private void SetupCoinReward()
	{
		// Ranks 1, 2 and 3 read WordStrikeRewards entries 0, 1 and 2, and ranks 4 through 10 all
		// share entry 3. For example, rank 7 loads the RANK4 icon at scale 1.8 and shows entry 3.
		// Any other rank leaves the count at 0.
		int coinCountInt = 0;
		if (_data.rank == 1)
		{
			coinIcon.sprite = (Sprite)WarsAssetLoader.LoadAsset(coinIcon.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, RANK1_COIN_ICON, "popupassetbundle");
			coinIcon.transform.localScale = new Vector3(1.1f, 1.1f, 1);
			coinCountInt = Runtime.WordStrikeRewards[0];
		}
		else if (_data.rank == 2)
		{
			coinIcon.sprite = (Sprite)WarsAssetLoader.LoadAsset(coinIcon.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, RANK2_COIN_ICON, "popupassetbundle");
			coinIcon.transform.localScale = new Vector3(1.53f, 1.53f, 1);
			coinCountInt = Runtime.WordStrikeRewards[1];
		}
		else if (_data.rank == 3)
		{
			coinIcon.sprite = (Sprite)WarsAssetLoader.LoadAsset(coinIcon.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, RANK3_COIN_ICON, "popupassetbundle");
			coinIcon.transform.localScale = new Vector3(1.8f, 1.8f, 1);
			coinCountInt = Runtime.WordStrikeRewards[2];
		}
		else if (_data.rank >= 4 && _data.rank <= 10)
		{
			coinIcon.sprite = (Sprite)WarsAssetLoader.LoadAsset(coinIcon.sprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, RANK4_COIN_ICON, "popupassetbundle");
			coinIcon.transform.localScale = new Vector3(1.8f, 1.8f, 1);
			coinCountInt = Runtime.WordStrikeRewards[3];
		}

		// The badge is hidden first and shown only for a positive count, so ranks above 10 or a
		// zero reward entry show no badge.
		this.coinReward.SetActive(false);
		if (coinCountInt > 0)
		{
			this.coinReward.SetActive(true);
			coinCount.text = coinCountInt.ToString();
		}

	}

	private void SetupProfile()
	{
		var prData = ProfileManager.GetProfileData(_data.refId, false);
		// If no profile is found, the name text and picture keep whatever they showed before.
		if (prData != null)
		{
			name.text = Util.getFirstName(prData.Name, true);
			profileImage.Setup(prData, false, "", false);
		}
	}
}

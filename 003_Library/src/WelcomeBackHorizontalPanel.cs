/*
 * Fills one row with a player's profile picture and last-seen time, using the bot's last online
 * time for friend bots and the last sync time otherwise; a null profile leaves the row unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class WelcomeBackHorizontalPanel : MonoBehaviour
{
    [SerializeField] QuestPanelProfileImage profileImage;
    [SerializeField] WELREREN.WELRERENText playerLastSeenStatus;
    [SerializeField] Toggle _toggle;
    public Toggle Toggle { get => _toggle; }

    public void Init(ProfileData pd)
    {
        if (pd != null)
        {
            profileImage.Setup(pd, false, "");

            if (FriendsDataManager.CheckIfFriendBot(pd.RefId))
            {
                playerLastSeenStatus.text = Util.GetTime(pd.lastBotOnlineTime);
            }
            else
            {
                playerLastSeenStatus.text = Util.GetTime(pd.LastSync);
            }
        }
    }
}

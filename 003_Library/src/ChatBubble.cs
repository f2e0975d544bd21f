/*
 * Lays out one chat message bubble. Init picks a side and colours by comparing the sender id with
 * the local user's sync id. It shows the explicit-word-filtered text and either a relative age or
 * a clock time, and enlarges the font when the message is a single emoji-like character. Time text
 * is built in one static StringBuilder shared by every bubble.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class ChatBubble : MonoBehaviour
{
    #region CONSTANTS
    private const int FONT_SIZE_SINGLE_EMOJI = 80;
    private const int FONT_SIZE_NORMAL = 45;
    private const int HOUR_VALUE_PM = 12;
    #endregion CONSTANTS

    #region PRIVATE VARIABLES

    private readonly Color32 USER_CHAT_BUBBLE_COLOR = new Color32(229, 254, 255, 255);

    /// <summary>
    /// Cleared at the start of each GetTime call; ToString copies the result out before the next
    /// reuse.
    /// </summary>
    static StringBuilder stringBuilder = new StringBuilder();

    [Space]
    [Header("PUBLIC GAMEOBJECT REFERENCES")]
    public WELRERENText chatText;
    public WELRERENText timeText;
    public WELRERENImage chatBubbleImage;
    public RectTransform chatBubbleRectTransform;
    public VerticalLayoutGroup verticalLayoutGroup;

    #endregion PRIVATE VARIABLES

    #region PUBLIC FUNCTIONS

    // Initialize chat bubble with chat text and time
    public void Init(Message msg)
    {
        // Messages from anyone other than the local user go on the left with palette colours and
        // white text; the local user's own go on the right, mirrored.
        if (msg.refId != UserWrapper.SyncId)
        {
            RectTransformTool.SetAnchorPreset(chatBubbleRectTransform, RectTransformTool.AnchorPreset.MiddleLeft);
            RectTransformTool.SetPivotPreset(chatBubbleRectTransform, RectTransformTool.PivotPreset.MiddleLeft);
            verticalLayoutGroup.childAlignment = TextAnchor.UpperLeft;
            chatBubbleImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.PrimAndSecd, WELRERENIndexInPalette._7);
            chatBubbleImage.OnThemedSetup();
            chatText.textColor = WELRERENTextColors.AlwaysWhiteMax;
            chatText.OnThemedSetup();
            timeText.textColor = WELRERENTextColors.AlwaysWhiteMed;
            timeText.OnThemedSetup();
        }
        else
        {
            RectTransformTool.SetAnchorPreset(chatBubbleRectTransform, RectTransformTool.AnchorPreset.MiddleRight);
            RectTransformTool.SetPivotPreset(chatBubbleRectTransform, RectTransformTool.PivotPreset.MiddleRight);
            verticalLayoutGroup.childAlignment = TextAnchor.UpperRight;
            chatBubbleImage.themedColor = new WELRERENColorInPalette(WELRERENColorType.IconsEtc, WELRERENIndexInPalette._8);
            chatBubbleImage.OnThemedSetup();
            // Rotating 180° about Y mirrors the bubble image horizontally, and the two texts get
            // the same rotation below. Rotate adds to the current rotation, so running Init again
            // for an own message flips these back.
            chatBubbleImage.GetComponent<RectTransform>().Rotate(0f, 180f, 0f);
            chatText.textColor = WELRERENTextColors.AlwaysBlackMax;
            chatText.OnThemedSetup();
            timeText.textColor = WELRERENTextColors.AlwaysMlackMin;
            timeText.OnThemedSetup();
            chatText.GetComponent<RectTransform>().Rotate(0f, 180f, 0f);
            timeText.GetComponent<RectTransform>().Rotate(0f, 180f, 0f);
            // Making the time the first sibling puts it ahead of the message text in sibling
            // order.
            timeText.transform.SetAsFirstSibling();
        }
        chatText.text = ChatScreen.instance.RunExplicitWordsFilter(msg.msg);
        timeText.text = GetTime(msg.Ts);

        // The emoji check runs on the raw message, not on the filtered text shown above.
        if (CheckIfSingleEmojiIsPresent(msg.msg))
        {
            chatText.fontSize = FONT_SIZE_SINGLE_EMOJI;
        }
        else
        {
            chatText.fontSize = FONT_SIZE_NORMAL;
        }
    }

    private bool CheckIfSingleEmojiIsPresent(string msg)
    {
        // StringInfo counts text elements, so a surrogate-pair emoji counts as one even though it
        // is two chars.
        int countOfEmojis = new StringInfo(msg).LengthInTextElements;
        Logger.Log(LogModules.CHAT, "Length is : " + countOfEmojis.ToString());
        if (countOfEmojis == 1 && ContainsUnicodeCharacter(msg))
        {
            Logger.Log(LogModules.CHAT, "Only emoji is present");
            return true;
        }
        Logger.Log(LogModules.CHAT, "FALSE ...");
        return false;
    }

    public bool ContainsUnicodeCharacter(string input)
    {
        // True when any UTF-16 code unit is above 255, outside Latin-1; emoji surrogates always
        // are, while a lone 'é' (233) is not.
        return input.Any(c => c > 255);
    }

    private string GetTime(long msgTs)
    {
        stringBuilder.Length = 0;

        long currentTs = PSUtil.GetCurrentTimestampInMs();
        // A difference of 90,000,000 ms (25 hours) gives Days 1 and the text "1d ago".
        double timeDiffInMs = (currentTs - msgTs);

        System.TimeSpan time = TimeSpan.FromMilliseconds(timeDiffInMs);

        int days = time.Days;
        int hours = time.Hours;
        int minutes = time.Minutes;

        if (days > 0)
        {
            stringBuilder.Append(days);
            stringBuilder.Append("d");
            stringBuilder.Append(" ");
            stringBuilder.Append("ago");
        }
        else
        {
            // Under a day old, the send time is shown as a local 12-hour clock time; the epoch
            // DateTime has unspecified kind, which ToLocalTime treats as UTC.
            DateTime sendTime = new DateTime(1970, 1, 1).AddMilliseconds(msgTs);
            sendTime = sendTime.ToLocalTime();

            string amPm = "AM";

            int hourVal = sendTime.Hour;
            // Hour 13 becomes "01 … PM"; hour 12 drops to 0 and is set back to 12 for "12 … PM";
            // morning hours keep their value.
            if (hourVal >= HOUR_VALUE_PM)
            {
                amPm = "PM";
                hourVal = hourVal - HOUR_VALUE_PM;

                if (hourVal == 0)
                {
                    hourVal = HOUR_VALUE_PM;
                }
            }

            stringBuilder.Append(hourVal.ToString("d2"));
            stringBuilder.Append(":");
            stringBuilder.Append(sendTime.Minute.ToString("d2"));
            stringBuilder.Append(" ");
            stringBuilder.Append(amPm);
        }
        return stringBuilder.ToString();
    }
    #endregion PRIVATE FUNCTIONS


}

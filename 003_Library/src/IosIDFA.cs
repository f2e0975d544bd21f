/*
 * Decides when to show an iOS tracking-permission popup and which form it takes, using
 * '#'-separated experiment settings from Runtime picked by the experiment variant. CanShowPopup
 * requires the platform, variant, permission and turn-count conditions, plus a cooldown that grows
 * by a factor of 1.2 per view. ShowAppropriatePopup records the view, then picks a popup from the
 * variant and from whether the pseudo-native popup was seen. Config strings are read lazily
 * through one shared instance.
 */
using System;
using UnityEngine;
using WellaLor;

public class IosIDFA
{
    private string _idfaContextText= "";
    private string _idfaMinMoves = "";
    private string _idfaCd = "";
    private string _idfaMaxDiff = "";
    
    private static IosIDFA instance;
    /// <summary>
    /// Created on first access; all the config caches live on this one instance.
    /// </summary>
    private static IosIDFA Instance => instance ??= new IosIDFA();

    private static int Variant => Experiments.IosIDFA;
    /// <summary>
    /// Requires platform 1, a positive variant, no granted pseudo permission, and a turn count from
    /// the minimum moves up to the max value inclusive. Short-circuiting checks Variant &gt; 0
    /// before GetMinimumMoves indexes with Variant - 1. A max value that fails to parse becomes 0,
    /// and then any positive turn count disables popups.
    /// </summary>
    private static bool ArePopupsEnabled => PSUtil.GetPlatform() == 1 &&
                                            Variant > 0 &&
                                            !Game.IdfaPseudoPermissionGranted &&
                                            Game.TotalTurnCount >= Instance.GetMinimumMoves() &&
                                            !(Game.TotalTurnCount > Instance.GetMaxDiff);
    /// <summary>
    /// Uses &lt;=, so the exact NextPopupTs second still counts as cooldown.
    /// </summary>
    private static bool ArePopupsInCd => PSUtil.GetCurrentTimestamp() <= NextPopupTs;
    private static long NextPopupTs => Game.LastSeenIdfaPopup + InternalPopupTsCalc;
    
    /// <summary>
    /// Cooldown seconds are 1.2^(views - 1) × cooldown hours × 3600. With 24 hours and 3 views that
    /// is 1.44 × 86400 = 124416 seconds, about 34.6 hours. Before any view the exponent is 0.
    /// </summary>
    private static long InternalPopupTsCalc =>
        (long)(System.Math.Pow(1.2f, Game.TimesSeenIdfaPopup > 0 ? Game.TimesSeenIdfaPopup-1 : 0) * Instance.GetCdHours() * 3600);
    public static bool CanShowPopup() => ArePopupsEnabled && !ArePopupsInCd;

    public static bool SeenIdfaPseudoNative {
        // Only the key's presence counts; setting false writes nothing and does not remove the
        // key.
        get => PlayerPrefs.HasKey("IDFA_SEEN_IDFA_POPUP");
        set {
            if (value) {
                PlayerPrefs.SetInt("IDFA_SEEN_IDFA_POPUP", 1);
                PlayerPrefs.Save();
            }
        }
    }

    public static void ShowAppropriatePopup()
    {
        // Read before the timestamp is updated below, so the first-time check reflects earlier
        // views only.
        var seenIdfaPopupBefore = Game.LastSeenIdfaPopup != 0;
        var seenIdfaPseudo = SeenIdfaPseudoNative;
        
        // Recorded before the choice, so the logged NextPopupTs already uses the new count.
        Game.LastSeenIdfaPopup = PSUtil.GetCurrentTimestamp();
        Game.TimesSeenIdfaPopup++;
		
        // Debug
        DateTime time = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(Convert.ToDouble(NextPopupTs) + 19800);
        Debug.LogError("Next popup at: " + NextPopupTs + " after " + (NextPopupTs - PSUtil.GetCurrentTimestamp()));
        Debug.LogError("Next popup at: " + time.Day + "/" + time.Month + "/" + time.Year + "//" + time.Hour + ":" + time.Minute + ":" + time.Second + " ist");
        
        
        // On a first view, variant 1 shows the standard popup with false. Variant 2 shows the
        // pseudo-native popup, or the standard one with true if the pseudo-native popup was seen.
        // On later views, variant 1 passes seenIdfaPseudo and variant 2 passes true. Other
        // variants show nothing but still count a view.
        if (!seenIdfaPopupBefore) {
            if (Variant == 1) {
                PSScreenManager.ShowPopup<IosIDFAPopup>(false, Instance.IdfaPopupData);
            }
            else if (Variant == 2) {
                if (seenIdfaPseudo) {
                    PSScreenManager.ShowPopup<IosIDFAPopup>(true, Instance.IdfaPopupData);
                }
                else {
                    PSScreenManager.ShowPopup<IosIDFAPseudoNativePopup>();
                }
            }
        }
        else {
            if (Variant == 1) {
                if (seenIdfaPseudo) {
                    PSScreenManager.ShowPopup<IosIDFAPopup>(true, Instance.IdfaPopupData);
                }
                else {
                    PSScreenManager.ShowPopup<IosIDFAPopup>(false, Instance.IdfaPopupData);
                }
            }
            else if (Variant == 2) {
                if (seenIdfaPseudo) {
                    PSScreenManager.ShowPopup<IosIDFAPopup>(true, Instance.IdfaPopupData);
                }
                else {
                    PSScreenManager.ShowPopup<IosIDFAPopup>(true, Instance.IdfaPopupData);
                }
            }
        }
    }

    private string IdfaContextText
    {
        get
        {
            // The cache refills only while it is empty, so an empty config value is read again on
            // each access.
            if (string.IsNullOrEmpty(_idfaContextText))
            {
                _idfaContextText = Runtime.idfaContextText;
            }

            return _idfaContextText;
        }
    }

    private IosIDFAPopup.IosIdfaPopupData IdfaPopupData
    {
        get
        {
            var splits = IdfaContextText.Split('#');
            var popupData = new IosIDFAPopup.IosIdfaPopupData();
            // Needs at least four '#'-separated parts; with fewer, the popup data keeps its
            // default values.
            if (splits.Length > 3)
            {
                popupData.Title = splits[0];
                popupData.Body = splits[1];
                popupData.CtaYes = splits[2];
                popupData.CtaNo = splits[3];
            }

            return popupData;
        }
    }
    
    private string IdfaMinMoves
    {
        get
        {
            if (string.IsNullOrEmpty(_idfaMinMoves))
            {
                _idfaMinMoves = Runtime.idfaMinMoves;
            }

            return _idfaMinMoves;
        }
    }

    private int GetMinimumMoves()
    {
        var splits = IdfaMinMoves.Split('#');
        // Takes entry Variant - 1 of the '#' list, so "3#5" with variant 2 gives a minimum of 5. A
        // list with fewer entries than the variant throws IndexOutOfRangeException, and an
        // unparsable entry gives 0.
        int.TryParse(splits[Variant - 1], out var minMoves);
        return minMoves;
    }
    
    private string IdfaCd
    {
        get
        {
            if (string.IsNullOrEmpty(_idfaCd))
            {
                _idfaCd = Runtime.idfaCooldown;
            }

            return _idfaCd;
        }
    }

    private int GetCdHours()
    {
        var splits = IdfaCd.Split('#');
        // Uses the same per-variant indexing as GetMinimumMoves, here giving cooldown hours. Zero
        // hours makes NextPopupTs equal to the last view time.
        int.TryParse(splits[Variant - 1], out var minMoves);
        return minMoves;
    }
    
    private string IdfaMaxDiff
    {
        get
        {
            if (string.IsNullOrEmpty(_idfaMaxDiff))
            {
                _idfaMaxDiff = Runtime.idfaMaxDiff;
            }

            return _idfaMaxDiff;
        }
    }

    private int GetMaxDiff
    {
        get
        {
            // A single value shared by all variants, not split by '#'.
            int.TryParse(IdfaMaxDiff, out var maxMove);
            return maxMove;
        }
    }
}

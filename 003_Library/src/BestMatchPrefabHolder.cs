/*
 * View holder for one best-match list item. CollectViews runs the base lookup, then finds the
 * name, subtitle, play button, avatar image and fallback letter by child path under root.
 */
using frame8.Logic.Misc.Other.Extensions;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using TMPro;
using UnityEngine.UI;

public class BestMatchPrefabHolder : BaseItemViewsHolder
{
    public TMP_Text firstName;
    public TMP_Text avgWordScore;
    public Button playButton;
    public Image profileImage;
    public UnityEngine.UI.Text letter;
    public override void CollectViews()
    {
        base.CollectViews();

        // Each path must match the prefab hierarchy under root.
        root.GetComponentAtPath("TMP PlayerName", out firstName);
        root.GetComponentAtPath("TMP SubText", out avgWordScore);
        root.GetComponentAtPath("PlayButton", out playButton);
        root.GetComponentAtPath("ImageBlock/ProfileFrame/PlayerImage", out profileImage);
        root.GetComponentAtPath("ImageBlock/ProfileFrame/Text", out letter);


    }
}

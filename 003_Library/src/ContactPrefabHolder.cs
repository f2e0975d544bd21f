/*
 * Caches references to one contact row's UI parts (name text, button, photo, initial letter, star,
 * frame and border) for a scroll list item view holder, finding each by its child path under the
 * root in CollectViews.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using frame8.Logic.Misc.Other.Extensions;

public class ContactPrefabHolder : BaseItemViewsHolder
{
	public Text name;
	public Button contactButton;
	public Image playerImage;
	public Text nameLetter;
	public Image favouriteIcon;
	public Image profileFrameBg;
	public Image profileBorder;

	public override void CollectViews()
	{
		base.CollectViews();
		root.GetComponentAtPath("PlayerName", out name);
		// The button is read from the root object itself, not from a child path.
		contactButton = root.transform.GetComponent<Button>();
		root.GetComponentAtPath("ImageBlock/ProfileFrame/PlayerImage", out playerImage);
		root.GetComponentAtPath("ImageBlock/ProfileFrame/NameLetter", out nameLetter);
		root.GetComponentAtPath("ImageBlock/Star", out favouriteIcon);
		root.GetComponentAtPath("ImageBlock/ProfileFrame", out profileFrameBg);
		root.GetComponentAtPath("ImageBlock/Border", out profileBorder);
	}
}

/*
 * Loads the two sprites from the "popupassetbundle" bundle each time the object is enabled, and
 * drops all references when it is disabled, so every enable loads them again.
 */
using UnityEngine;
using UnityEngine.UI;

public class BingoShareBg : MonoBehaviour
{
	[Space]
	[Header ("PUBLIC GAMEOBJECT REFERENCES")]

    public Image bgImage;
    public Image moreWordsImage;

    private Sprite bgSprite;
    private Sprite moreWordsSprite;

	private void OnEnable ()
	{
		if (bgSprite == null){
            bgSprite = (Sprite)WarsAssetLoader.LoadAsset(bgSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "bg", "popupassetbundle");
            bgImage.sprite = bgSprite;
		}

        if (moreWordsSprite == null)
        {
            moreWordsSprite = (Sprite)WarsAssetLoader.LoadAsset(moreWordsSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "more-words-more-fun", "popupassetbundle");
            moreWordsImage.sprite = moreWordsSprite;
        }
    }

    /// <summary>
    /// Clears both the images and the cached sprites, so the null checks in OnEnable reload them
    /// next time.
    /// </summary>
    private void OnDisable ()
	{
        bgImage.sprite = null;
        moreWordsImage.sprite = null;
        moreWordsSprite = null;
        bgSprite = null;
    }
}

/*
 * Loads the "Pattern" sprite from the popupassetbundle bundle on enable and clears it on disable,
 * so every re-enable loads it again rather than keeping it between showings.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pattern : MonoBehaviour
{
    [Space, Header("PUBLIC GAMEOBJECT REFERENCES")]
    public Image patternImage;
    private Sprite patternSprite;

    private void OnEnable()
    {
        if (patternSprite == null)
        {
            patternSprite = (Sprite)WarsAssetLoader.LoadAsset(patternSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "Pattern", "popupassetbundle");
            patternImage.sprite = patternSprite;
        }
    }

    private void OnDisable()
    {
        patternImage.sprite = null;
        patternSprite = null;
    }
}

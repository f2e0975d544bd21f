/*
 * Supplies the artwork for the second tutorial page: it loads a zoomed grid, the shared base and a
 * board tile sprite from "popupassetbundle" when enabled, then assigns them. On disable it nulls
 * both the images and the fields, so the next enable loads them again.
 */
using UnityEngine;
using UnityEngine.UI;

public class HowToPlay2 : MonoBehaviour
{
    [Space, Header("PUBLIC GAMEOBJECT REFERENCES")]
    public Image gridImage;
    public Image footerImage;
    public Image boardTileImage;

    #region PRIVATE
    private Sprite gridSprite = null;
    private Sprite footerSprite = null;
    private Sprite boardTileSprite = null;
    #endregion

    void OnEnable()
    {
        // Each load runs only while its field is null, which OnDisable guarantees at every
        // re-enable.
        if (gridSprite == null)
        {
            gridSprite = (Sprite)WarsAssetLoader.LoadAsset(gridSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "HowToPlay_GridZoomed", "popupassetbundle");
        }

        if (footerSprite == null)
        {
            footerSprite = (Sprite)WarsAssetLoader.LoadAsset(footerSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "HowToPlay_Base", "popupassetbundle");
        }

        if (boardTileSprite == null)
        {
            boardTileSprite = (Sprite)WarsAssetLoader.LoadAsset(boardTileSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "HowToPlay_Int03", "popupassetbundle");
        }

        // Assignments sit outside the checks, so the images are refreshed even when a field
        // already holds a sprite.
        gridImage.sprite = gridSprite;
        footerImage.sprite = footerSprite;
        boardTileImage.sprite = boardTileSprite;
    }

    /// <summary>
    /// Clearing the images and the fields leaves no sprite referenced here while the page is
    /// inactive.
    /// </summary>
    void OnDisable()
    {
        gridImage.sprite = null;
        footerImage.sprite = null;
        boardTileImage.sprite = null;

        footerSprite = null;
        gridSprite = null;
        boardTileSprite = null;
    }
}

/*
 * Supplies the artwork for the third tutorial page, following the same load-on-enable and
 * clear-on-disable cycle as the second page. It uses the same grid and base asset names and
 * differs only in the floating board tile sprite. All three are taken from "popupassetbundle" and
 * assigned after loading.
 */
using UnityEngine;
using UnityEngine.UI;

public class HowToPlay3 : MonoBehaviour
{
    [Space, Header("PUBLIC GAMEOBJECT REFERENCES")]
    public Image gridImage;
    public Image footerImage;
    public Image boardTileFloatingImage;

    #region PRIVATE
    private Sprite gridSprite = null;
    private Sprite footerSprite = null;
    private Sprite boardTileFloatingSprite = null;
    #endregion

    void OnEnable()
    {
        // OnDisable resets these fields to null, so each enable reloads all three sprites.
        if (gridSprite == null)
        {
            gridSprite = (Sprite)WarsAssetLoader.LoadAsset(gridSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "HowToPlay_GridZoomed", "popupassetbundle");
        }

        if (footerSprite == null)
        {
            footerSprite = (Sprite)WarsAssetLoader.LoadAsset(footerSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "HowToPlay_Base", "popupassetbundle");
        }

        if (boardTileFloatingSprite == null)
        {
            boardTileFloatingSprite = (Sprite)WarsAssetLoader.LoadAsset(boardTileFloatingSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "HowToPlay_Int04", "popupassetbundle");
        }

        // Assigned after every load so that the images match the fields whether or not a load ran.
        gridImage.sprite = gridSprite;
        footerImage.sprite = footerSprite;
        boardTileFloatingImage.sprite = boardTileFloatingSprite;
    }

    /// <summary>
    /// Both the image sprites and the cached fields are cleared, leaving nothing referenced from
    /// this page while it is hidden.
    /// </summary>
    void OnDisable()
    {
        gridImage.sprite = null;
        footerImage.sprite = null;
        boardTileFloatingImage.sprite = null;

        footerSprite = null;
        gridSprite = null;
        boardTileFloatingSprite = null;
    }
}

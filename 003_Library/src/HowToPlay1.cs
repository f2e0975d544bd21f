/*
 * Supplies the artwork for the first tutorial page by loading four sprites from "popupassetbundle"
 * when it is enabled and assigning them to its images. On disable it clears the images and the
 * cached fields, so every activation loads the sprites again.
 */
using UnityEngine;
using UnityEngine.UI;

public class HowToPlay1 : MonoBehaviour
{
    [Space, Header("PUBLIC GAMEOBJECT REFERENCES")]
    public Image gridImage;
    public Image footerImage;
    public Image arrowTileImage;
    public Image letterTileImage;

    #region PRIVATE
    private Sprite gridSprite = null;
    private Sprite footerSprite = null;
    private Sprite arrowTileSprite = null;
    private Sprite letterTileSprite = null;
    #endregion

    void OnEnable()
    {
        // OnDisable nulls this field, so this check passes on each enable and the sprite is
        // reloaded every time.
        if (gridSprite == null)
        {
            gridSprite = (Sprite)WarsAssetLoader.LoadAsset(gridSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "HowToPlay_Grid", "popupassetbundle");
            // The image is assigned only inside the branch, right after its sprite is loaded.
            gridImage.sprite = gridSprite;
        }

        if (footerSprite == null)
        {
            footerSprite = (Sprite)WarsAssetLoader.LoadAsset(footerSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "HowToPlay_Base", "popupassetbundle");
            footerImage.sprite = footerSprite;
        }

        if (arrowTileSprite == null)
        {
            arrowTileSprite = (Sprite)WarsAssetLoader.LoadAsset(arrowTileSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "HowToPlay_Int01", "popupassetbundle");
            arrowTileImage.sprite = arrowTileSprite;
        }

        if (letterTileSprite == null)
        {
            letterTileSprite = (Sprite)WarsAssetLoader.LoadAsset(letterTileSprite, AssetLoader.AssetTypes.ASSET_TYPE_SPRITE, "HowToPlay_Int02", "popupassetbundle");
            letterTileImage.sprite = letterTileSprite;
        }
    }

    /// <summary>
    /// Clearing both the images and the fields drops this component's references to the loaded
    /// sprites while the page is hidden.
    /// </summary>
    void OnDisable()
    {
        gridImage.sprite = null;
        footerImage.sprite = null;
        arrowTileImage.sprite = null;
        letterTileImage.sprite = null;

        footerSprite = null;
        gridSprite = null;
        arrowTileSprite = null;
        letterTileSprite = null;
    }
}

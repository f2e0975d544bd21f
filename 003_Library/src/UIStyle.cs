/*
 * Editor-created asset that stores UI styling data: a style tag, base text, image and panel
 * prefabs, and lists of image, button and panel entries. The asset holds no logic.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This attribute adds an editor Create menu entry that makes new assets named "UI Style" by
/// default.
/// </summary>
[CreateAssetMenu(fileName = "UI Style", menuName = "WordWars/UI Tools/Create UI Style", order = 1)]
public class UIStyle : ScriptableObject
{
    public string StyleTag;

    public GameObject BaseText;
    public GameObject BaseImage;
    public GameObject BasePanel;

    public List<ImageStyle> Images;

    /// <summary>
    /// Serializable lets Unity save these nested entries and edit them inside the list in the
    /// Inspector.
    /// </summary>
    [System.Serializable]
    public class ImageStyle
    {
        public string StyleID;
        public Sprite ImageSprite;
        public GameObject ImageBluePrint;
        public bool reSize;
    }

    public List<ButtonStyle> Buttons;

    [System.Serializable]
    public class ButtonStyle
    {
        public string StyleID;
        public Sprite ButtonSprite;
        public GameObject ButtonBluePrint;
        public bool reSize;
    }

    public List<PanelStyle> Panels; 

    [System.Serializable]
    public class PanelStyle
    {
        public string StyleID;
        public Sprite PanelSprite;
        public GameObject PanelBluePrint;
        public bool reSize;
    }
}

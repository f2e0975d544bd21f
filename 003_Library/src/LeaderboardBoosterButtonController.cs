using System.Collections;
using UnityEngine;

/// <summary>
/// Waits until the end of the frame, then shows the button as disabled: oval sprite, white text,
/// and not interactable unless interactableOnDisabled is set.
/// </summary>
public class LeaderboardBoosterButtonController : ButtonController
{
  protected override IEnumerator DisableButton()
  {
    yield return (object) new WaitForEndOfFrame();
    this.buttonImage.sprite = WarsAssetLoader.mainAtlas.GetSprite("OvalFull");
    this.buttonText.color = (Color) Constants.COLOR_TEXT_WHITE;
    if (!this.interactableOnDisabled)
      this.button.interactable = false;
  }
}

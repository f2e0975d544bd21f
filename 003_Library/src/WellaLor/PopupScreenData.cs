/*
 * Carries a popup screen's settings: the base options, plus a flag, set only through the
 * constructor, for opening inside the parent transform.
 */
using System;

namespace WellaLor
{
  [Serializable]
  public class PopupScreenData : BaseScreenData
  {
    public bool openInsideParentTransform;

    public PopupScreenData(int screenId, bool keepInMemory = false, bool excludeFromHistoryStack = false, bool openInsideParentTransform = false) : base(screenId, keepInMemory, excludeFromHistoryStack)
    {
      this.openInsideParentTransform = openInsideParentTransform;
    }
  }
}

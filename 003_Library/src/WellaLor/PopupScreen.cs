namespace WellaLor
{
	/// <summary>
	/// A popup over a TweenedScreen (its ParentScreen). When it hides, the parent drops it from its
	/// Popups, raises PopupClosedAction and shows the next queued popup.
	/// </summary>
	public class PopupScreen : BaseScreen
	{
		public bool bottomNotchUnstreched;
		public TweenedScreen ParentScreen;

		protected override BaseScreenData CreateScreenData() => new PopupScreenData(0);

		public override void Hide()
		{
			TweenedScreen parent = ParentScreen;
			base.Hide();
			if (parent != null)
			{
				parent.OnPopupClosed(this);
			}
		}
	}
}

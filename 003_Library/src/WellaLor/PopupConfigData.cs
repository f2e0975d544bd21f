using System;

namespace WellaLor
{
	/// <summary>One popup of a screen's popup-manager table (Requirements.PopupConfigsMap).</summary>
	public class PopupConfigData
	{
		public Func<bool> requirements;
		public Func<int> priority;
		public Func<object[]> initParameters;
		public Action alternateCallback;
	}
}

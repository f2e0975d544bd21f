using System;

namespace WellaLor
{
	/// <summary>
	/// Screen settings: the id reported to the banner ads, whether the screen is kept in memory and
	/// whether back navigation skips it.
	/// </summary>
	[Serializable]
	public class BaseScreenData
	{
		public int screenId;
		public bool keepInMemory;
		public bool excludeFromHistoryStack;

		public BaseScreenData(int screenId, bool keepInMemory = false, bool excludeFromHistoryStack = false)
		{
			this.screenId = screenId;
			this.keepInMemory = keepInMemory;
			this.excludeFromHistoryStack = excludeFromHistoryStack;
		}
	}
}

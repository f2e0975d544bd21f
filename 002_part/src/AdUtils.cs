/*
 * Supplies Unix timestamps in whole seconds and an elapsed-time test that ad units use to decide
 * whether a loaded ad has expired.
 */
using System;
using UnityEngine;

public class AdUtils : MonoBehaviour
{
    #region Private Methods

	private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    public static long GetCurrentTimestamp()
    {
        return Convert.ToInt64(DateTime.UtcNow.Subtract(Epoch).TotalSeconds);
    }

	public static bool PassesBasicSyncChecks(long lastSyncStart, long syncInterval)
	{
		long timeStamp = GetCurrentTimestamp();
		// For example, with a start of 100 and an interval of 60, a time of 150 gives false and
		// 160 gives true.
		if (timeStamp - lastSyncStart < syncInterval)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

    #endregion
}

/*
 * Base component for one ad placement. It stores the placement's ID, type, request delay and
 * expiry window, and tracks fetch, load and view flags that network-specific subclasses update
 * from SDK callbacks. Subclasses override the virtual hooks to subscribe to SDK events, load after
 * a delay, and show or hide the ad. IsAdExpired compares the stored load time with the expiry
 * window to decide whether a loaded ad may be reused.
 */
using System.Collections;
using UnityEngine;

public class AdUnit : MonoBehaviour
{

	#region Variables

	private string _id;
	private AdType _adType;
	private bool _isAdFetchInProgress;
	private bool _isAdInView;
	private bool _isAdLoaded;
	private bool _isAdReadyToBeShown = false;
	private float _adRequestDelay;
	private long _adLoadTime;
	private int _adExpireTimeInterval;

	#endregion

	#region Properties
	public string ID
	{
		get
		{
			return _id;
		}

		set
		{
			_id = value;
		}
	}

	public AdType ADType
	{
		get
		{
			return _adType;
		}

		set
		{
			_adType = value;
		}
	}

	public bool IsAdFetchInProgress
	{
		get
		{
			return _isAdFetchInProgress;
		}

		set
		{
			_isAdFetchInProgress = value;
		}
	}

	public bool IsAdInView
	{
		get
		{
			return _isAdInView;
		}

		set
		{
			_isAdInView = value;
		}
	}

	public bool IsAdLoaded
	{
		get
		{
			return _isAdLoaded;
		}

		set
		{
			_isAdLoaded = value;
		}
	}

	/// <summary>
	/// The backing field stays false here, so this reports false unless a subclass overrides it;
	/// the interstitial and rewarded units override it to query the SDK directly.
	/// </summary>
	public virtual bool IsAdReadyToBeShown
	{
		get { return _isAdReadyToBeShown; }
	}

	public float ADRequestDelay
	{
		get
		{
			return _adRequestDelay;
		}

		set
		{
			_adRequestDelay = value;
		}
	}

	public long ADLoadTime
	{
		get
		{
			return _adLoadTime;
		}

		set
		{
			_adLoadTime = value;
		}
	}

	public int ADExpireTimeInterval
	{
		get
		{
			return _adExpireTimeInterval;
		}

		set
		{
			_adExpireTimeInterval = value;
		}
	}

	#endregion

	#region Methods

	/// <summary>
	/// If adExpireTimeInterval is left at its default of 0, IsAdExpired reports true whenever the
	/// current time is at or after ADLoadTime.
	/// </summary>
	public void InitAdUnit(string id, AdType adType, float adRequestDelay, int adExpireTimeInterval = 0)
	{
		ID = id;
		ADType = adType;
		ADRequestDelay = adRequestDelay;
		ADExpireTimeInterval = adExpireTimeInterval;
	}

	public virtual void InitAdHandlers()
	{
	}

	public virtual IEnumerator LoadAdAfterDelay()
	{
		yield return null;
	}

	public virtual void ShowAd()
	{

	}

	public virtual void HideAd()
	{

	}

	/// <summary>
	/// True once at least ADExpireTimeInterval seconds have passed since ADLoadTime. For example,
	/// loaded at 1000 with a 3600-second window gives false at 4599 and true at 4600.
	/// </summary>
	public bool IsAdExpired()
	{
		return AdUtils.PassesBasicSyncChecks(_adLoadTime, _adExpireTimeInterval);
	}
	#endregion
}

using System;
using System.Collections.Generic;
using System.Linq;
using Coffee.UIExtensions;
using UnityEngine;
using UnityEngine.UI;

namespace WellaLor
{
	/// <summary>
	/// A full screen. It keeps the popups open over it and the popup queue of the popup manager.
	/// CheckAndQueuePopups starts a round: the popups of Requirements.PopupConfigsMap whose
	/// requirements hold are queued, lowest priority value first, and the first that can show does;
	/// once one has shown, the rest of the round is dropped. Popups the screen manager could not show
	/// at once wait in the queue until the popups over the screen have closed.
	/// </summary>
	public class TweenedScreen : BaseScreen
	{
		private class QueuedPopup
		{
			public Type type;
			public object[] parameters;
			public Action alternateCallback;
			public bool fromConfig;
		}

		public bool bottomNotchStrech;
		[SerializeField] private Image notchFillerSample;
		[SerializeField] private UIGradient notchFillerGradientSample;

		public List<PopupScreen> Popups = new List<PopupScreen>();
		public Action PopupClosedAction;
		private readonly List<QueuedPopup> popupQueue = new List<QueuedPopup>();

		protected virtual void Start()
		{
		}

		public override void Hide()
		{
			CloseAllPopups();
			base.Hide();
		}

		/// <summary>Back closes the top popup first; with none open it goes back on the history stack.</summary>
		public override void HardwareBackButtonPressed()
		{
			if (Popups.Count > 0)
			{
				Popups.Last().HardwareBackButtonPressed();
			}
			else if (PSScreenManager._instance != null)
			{
				PSScreenManager._instance.GoBackOnStack(this);
			}
		}

		/// <summary>Fills the area behind the notch with this screen's sample colour, or clears it.</summary>
		public void AdjustForNotch()
		{
			if (notchFillerGradientSample != null)
			{
				PSScreenManager.RaiseFillNotchFillerInternalGradient(notchFillerGradientSample);
			}
			else if (notchFillerSample != null)
			{
				PSScreenManager.RaiseFillNotchFillerInternal(notchFillerSample);
			}
			else
			{
				PSScreenManager.RaiseClearNotchFillerInternal();
			}
		}

		public void CloseAllPopups()
		{
			popupQueue.Clear();
			foreach (PopupScreen popup in Popups.ToArray())
			{
				if (popup != null)
				{
					popup.CheckHide();
				}
			}
		}

		public void CheckAndQueuePopups()
		{
			if (!Requirements.PopupConfigsMap.TryGetValue(GetType(), out Dictionary<Type, PopupConfigData> configs))
			{
				return;
			}
			popupQueue.RemoveAll(q => q.fromConfig);
			foreach (KeyValuePair<Type, PopupConfigData> config in configs.OrderBy(c => c.Value.priority != null ? c.Value.priority() : int.MaxValue))
			{
				if (config.Value.requirements != null && !config.Value.requirements())
				{
					continue;
				}
				popupQueue.Add(new QueuedPopup { type = config.Key, parameters = config.Value.initParameters?.Invoke() ?? new object[0], alternateCallback = config.Value.alternateCallback, fromConfig = true });
			}
			ShowNextPopupInQueue();
		}

		/// <summary>Queues a popup that the screen manager could not show yet.</summary>
		public void AddPopupInQueue(PopupScreen popup, object[] parameters, bool addToEnd, bool showNow)
		{
			if (popup == null)
			{
				return;
			}
			var entry = new QueuedPopup { type = popup.GetType(), parameters = parameters ?? new object[0] };
			popupQueue.Insert(addToEnd ? popupQueue.Count : 0, entry);
			if (showNow)
			{
				ShowNextPopupInQueue();
			}
		}

		/// <summary>
		/// Shows the first queued popup that can show now. Nothing shows while a popup is visible;
		/// popups under the global cooldown are dropped while it runs. An entry with an alternate
		/// callback runs the callback instead, which reports back through OnPopupShownFromScreenManager
		/// or calls this method again.
		/// </summary>
		public void ShowNextPopupInQueue()
		{
			while (popupQueue.Count > 0 && this != null)
			{
				if (PSScreenManager._instance == null || PSScreenManager._instance.IsAnyPopupVisibleOnCurrentScreen())
				{
					return;
				}
				QueuedPopup next = popupQueue[0];
				popupQueue.RemoveAt(0);
				if (Requirements.IsGlobalCooldownApplicableForPopup(next.type) && !PSScreenManager.PopupGlobalCooldownSatisfied)
				{
					continue;
				}
				if (next.alternateCallback != null)
				{
					next.alternateCallback();
					return;
				}
				if (PSScreenManager.ShowPopupViaPopupManager(next.type, next.parameters) != null)
				{
					return;
				}
			}
		}

		/// <summary>
		/// A popup of this type is on screen: the current round ends, and popups under the global
		/// cooldown start it.
		/// </summary>
		public void OnPopupShownFromScreenManager(Type popupType)
		{
			popupQueue.RemoveAll(q => q.fromConfig || q.type == popupType);
			if (Requirements.IsGlobalCooldownApplicableForPopup(popupType))
			{
				PSScreenManager.lastPopupSeenAt = PSUtil.GetCurrentTimestamp();
			}
		}

		/// <summary>Called by a popup of this screen when it has closed.</summary>
		public void OnPopupClosed(PopupScreen popup)
		{
			Popups.Remove(popup);
			PopupClosedAction?.Invoke();
			ShowNextPopupInQueue();
		}
	}
}

/*
 * Base for panels whose toggle click plays a tap sound and broadcasts the Toggle through the
 * static onToggleButtonClicked event. That event is shared by every subclass instance.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class TogglePanel : MonoBehaviour
{
	public delegate void OnToggleButtonClicked(Toggle toggle);

	public Toggle toggle;

	public static OnToggleButtonClicked onToggleButtonClicked;

	public static void RaiseOnToggleButtonClicked(Toggle toggle)
	{
		if (onToggleButtonClicked != null)
		{
			onToggleButtonClicked(toggle);
		}
	}

	public void ToggleButtonClicked()
	{
		SoundController.data.playTap();
		RaiseOnToggleButtonClicked(toggle);
	}
}

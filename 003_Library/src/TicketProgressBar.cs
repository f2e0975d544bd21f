/*
 * Shows the ticket count as "n/max" with a matching slider, and redraws on each
 * OnTicketCountChanged while enabled. Counts above the limit are clamped, so 12 tickets with a
 * limit of 10 shows "10/10".
 */
using WELREREN;
using UnityEngine;
using UnityEngine.UI;

public class TicketProgressBar : MonoBehaviour
{
	[SerializeField]
	private Slider ticketSlider;

	[SerializeField]
	private WELRERENText ticketCount;

	private void OnEnable()
	{
		GameEvents.OnTicketCountChanged += Setup;
	}

	private void OnDisable()
	{
		GameEvents.OnTicketCountChanged -= Setup;
	}

	public void Setup()
	{
		int maxTicketLimit = Runtime.MaxTicketLimit;
		int tickets = Economy.Tickets;
		if (tickets > maxTicketLimit)
		{
			tickets = maxTicketLimit;
		}
		ticketCount.text = tickets + "/" + maxTicketLimit;
		ticketSlider.GetComponent<Slider>().maxValue = maxTicketLimit;
		ticketSlider.GetComponent<Slider>().value = tickets;
	}
}

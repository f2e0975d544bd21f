/*
 * Fills one friend row in an invite list by showing the name and picture. Clicking either the
 * check box or the whole row calls the given callback with the friend and the row, and each init
 * starts the row ticked.
 */
using UnityEngine;
using UnityEngine.UI;

public class MFSInvitePanel : MonoBehaviour
{
	public void init(Friend obj, MFSInvitePanel.callback checkBoxclicked)
	{
		this.pName = obj.Name;
		this.refId = obj.RefId;
		this.fbUrl = "";
		this.fbId = obj.FbId;
		this.playerName.text = obj.Name;
		LoadImage.instance.LoadLocalImage(this.playerImage, this.nameLetter, this.refId, this.fbId, this.pName, this.fbUrl, null, true, 0, null, 0);
		// Listeners are cleared first, so a reused row reports only its latest friend.
		this.checkBoxButton.onClick.RemoveAllListeners();
		this.checkBoxButton.onClick.AddListener(delegate()
		{
			checkBoxclicked.Invoke(obj, this.panel);
		});
		this.panel.GetComponent<Button>().onClick.RemoveAllListeners();
		this.panel.GetComponent<Button>().onClick.AddListener(delegate()
		{
			checkBoxclicked.Invoke(obj, this.panel);
		});
		this.checkBoxImage.color = Constants.COLOR_MFS_TICK_GREEN;
		this.tick.SetActive(true);
	}

	public Text playerName;

	public Image playerImage;

	public TMPro.TMP_Text nameLetter;

	private string pName = "";

	private string refId = "";

	private string fbUrl = "";

	private string fbId = "";

	public Button checkBoxButton;

	public GameObject panel;

	public Image checkBoxImage;

	public GameObject tick;

	public delegate void callback(Friend obj, GameObject panel);
}

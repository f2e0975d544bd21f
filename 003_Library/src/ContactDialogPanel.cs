/*
 * Binds one selectable contact row in a dialog: it shows the name, number and photo or initial,
 * and mirrors the model's isSelected flag in a tick mark that ToggleSelected flips.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ContactDialogPanel : MonoBehaviour
{
    public TMP_Text nameLabel;
    public TMP_Text contactNumber;
    public Image contactImage;
    public Text contactLetter;
    public TMP_Text contactLetterTmp;
    public GameObject tick;
    private ContactModel contact;
    public void Init(ContactModel c)
    {
        this.nameLabel.text = c.contact.name;
        this.contactNumber.text = c.contact.phoneNo;
        // The default sprite shows until LoadLocalContactImage replaces it; the "cna" ref id and
        // the phone number match the pair ContactScroll stores in its models.
        this.contactImage.sprite = UIController.instance.defaultPlayerImage;
        this.contact = c;
        // The TMP letter label is used when it is assigned; otherwise the legacy Text label is
        // used.
        if (contactLetterTmp != null)
        {
            LoadImage.instance.LoadLocalContactImage(this.contactImage, this.contactLetterTmp, "cna", c.contact.phoneNo, c.contact.name);
        }
        else
        {
            LoadImage.instance.LoadLocalContactImage(this.contactImage, this.contactLetter, "cna", c.contact.phoneNo, c.contact.name);
        }
        UpdateCheckbox();
    }
    public void ToggleSelected()
    {
        this.contact.isSelected = !(this.contact.isSelected);
        UpdateCheckbox();
    }
    public void UpdateCheckbox()
    {
        if (this.contact.isSelected)
        {
            this.tick.SetActive(true);
        }
        else
        {
            this.tick.SetActive(false);
        }
    }
}

/// <summary>
/// A phone contact as a row of the contact lists: the contact, the ids a game with it is made with (refId "cna",
/// the phone number as fbId) and whether the row is ticked.
/// </summary>
public class ContactModel
{
    public Contact contact;
    public string refId;
    public string fbId;
    public bool isSelected;

    /// <summary>The contact list's order (Contact.CompareContacts).</summary>
    public static int CompareContactModel(ContactModel a, ContactModel b)
    {
        return Contact.CompareContacts(a.contact, b.contact);
    }
}

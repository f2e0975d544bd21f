/*
 * Scroll view adapter for the contact list screen, backed by ContactScrollParams.Data. Contact
 * lists are sorted with Contact.CompareContacts and wrapped in ContactModel entries, while model
 * lists are used as given. ResetItems then rebuilds the rows, and UpdateViewsHolder binds each
 * visible row.
 */
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util;
using frame8.Logic.Misc.Other.Extensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;

public class ContactScroll : frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.SRIA<ContactScrollParams, BaseItemViewsHolder>
{
    public static ContactScroll instance;
    protected override void Awake()
    {
        instance = this;
    }
    protected override void Start()
    {
        base.Start();
        // Starts with the full contact list; later searches replace it through the same method.
        OnItemCountChangeRequested(ContactManager.instance.ContactList.Count, ContactManager.instance.ContactList);
    }

    protected override BaseItemViewsHolder CreateViewsHolder(int itemIndex)
    {
        BaseItemViewsHolder viewsHolder = null;

        // Rows are created only while the contact dialog screen is current; otherwise the holder
        // is null.
        if (Util.CurScreen == UIController.CONTACT_DIALOG_SCREEN_ID)
        {
            viewsHolder = new ContactListScreenPrefabHolder();
            viewsHolder.Init(_Params.itemPrefab, itemIndex, true, true);
        }

        return viewsHolder;
    }

    protected override void UpdateViewsHolder(BaseItemViewsHolder newOrRecycledBase)
    {
        ContactModel model = _Params.Data[newOrRecycledBase.ItemIndex];
        if (Util.CurScreen == UIController.CONTACT_DIALOG_SCREEN_ID)
        {
            var viewsHolder = (ContactListScreenPrefabHolder)newOrRecycledBase;
            viewsHolder.name.text = model.contact.name;
            // Holders are recycled, so old listeners are removed first; otherwise a reused row
            // would also start a game with its previous contact.
            viewsHolder.contactButton.onClick.RemoveAllListeners();
            viewsHolder.contactButton.onClick.AddListener(() => UIController.instance.CreateNewGameWithContact(model.contact, "invite", "contacts", model.refId, ContactListScreen.instance.Hide));
            int temp = -1;
            // A flag that is not an integer parses to 0, so only values that parse to 1 show the
            // star.
            int.TryParse(model.contact.isFavourite, out temp);
            if (temp == 1)
            {
                viewsHolder.favouriteIcon.gameObject.SetActive(true);
            }
            else
            {
                viewsHolder.favouriteIcon.gameObject.SetActive(false);
            }
            LoadImage.instance.LoadLocalContactImage(viewsHolder.playerImage, viewsHolder.nameLetter, model.refId, model.fbId, model.contact.name);
        }
    }

    public void OnItemCountChangeRequested(int newCount, List<Contact> localContactList)
    {
        // Sorts a copy so the caller's list keeps its order; newCount is replaced by the copy's
        // count.
        List<Contact> sortedContactList = new List<Contact>(localContactList);

        //sorting the contacts
        sortedContactList.Sort(Contact.CompareContacts);
        newCount = sortedContactList.Count;
        _Params.Data.Clear();
        int index = 0;
        foreach (Contact obj in sortedContactList)
        {
            _Params.Data.Add(CreateNewModel(index, obj));
            index++;
        }
        ResetItems(newCount, false, false);
    }

    public void OnItemCountChangeRequested(int newCount, List<ContactModel> localContactList)
    {
        _Params.Data.Clear();
        int index = 0;
        foreach (ContactModel obj in localContactList)
        {
            _Params.Data.Add(obj);
            index++;
        }
        // Unlike the Contact overload, this one uses newCount as given, so it should match the
        // list's length.
        ResetItems(newCount, false, false);
    }

    ContactModel CreateNewModel(int itemIndex, Contact obj)
    {
        var m = new ContactModel();
        m.contact = obj;
        // The refId "cna" and the phone number as fbId are what UpdateViewsHolder passes to
        // LoadLocalContactImage.
        m.refId = "cna";        // for contacts, ref id should be cna
        m.fbId = obj.phoneNo;
        m.isSelected = false;
        return m;
    }


    public void OnRemoveItemRequested()
    {
        // Removes the first row from the data and the view together; does nothing when the list is
        // empty.
        if (_Params.Data.Count == 0)
            return;
        int index = 0;

        _Params.Data.RemoveAt(index);
        RemoveItems(index, 1, false, false);
    }
}

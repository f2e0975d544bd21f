/*
 * Holds one phone-book entry as three strings and defines the sort order for the contact list,
 * which ContactScroll applies when it rebuilds its rows.
 */
using System;


public class Contact
{
    public string phoneNo;
    public string name;
    public string isFavourite;

    public Contact(string phoneNo, string name, string isFavourite)
    {
        this.phoneNo = phoneNo;
        this.name = name;
        this.isFavourite = isFavourite;
    }

    /// <summary>
    /// Ranks contacts in tiers. First come those whose phone number is in LoadImage's image
    /// dictionary, then favourites (isFavourite exactly "1"), then names for which
    /// Util.hasAlphabets is true; names are compared only inside the favourite and letter tiers.
    /// E.g. A with an image against B without gives -1; if neither has an image and A is "1" while
    /// B is "0", the result is also -1.
    /// </summary>
    public static int CompareContacts(Contact obj1, Contact obj2)
    {
        int result = 0;

        if (LoadImage.instance.imageContactDictionary.ContainsKey(obj1.phoneNo) && !LoadImage.instance.imageContactDictionary.ContainsKey(obj2.phoneNo))
        {
            result =  -1;
        }
        else if (!LoadImage.instance.imageContactDictionary.ContainsKey(obj1.phoneNo) && LoadImage.instance.imageContactDictionary.ContainsKey(obj2.phoneNo))
        {
            result =  1;
        }
        else if (obj1.isFavourite.Equals("1") && obj2.isFavourite.Equals("1"))
        {
            result =  string.Compare(obj1.name, obj2.name);
        }
        else if (obj1.isFavourite.Equals("1") && !obj2.isFavourite.Equals("1"))
        {
            result =  -1;
        }
        else if (!obj1.isFavourite.Equals("1") && obj2.isFavourite.Equals("1"))
        {
            result =  1;
        }
        else if(Util.hasAlphabets(obj1.name) && Util.hasAlphabets(obj2.name))
        {
            result =  string.Compare(obj1.name, obj2.name);
        }
        else if(Util.hasAlphabets(obj1.name) && !Util.hasAlphabets(obj2.name))
        {
            result = -1;
        }
        else if(!Util.hasAlphabets(obj1.name) && Util.hasAlphabets(obj2.name))
        {
            result =  1;
        }
        return result;
    }
}

/// <summary>The other login's profile that the server found for this device ("searchForLoginData"), shown by MultipleLoginsPopup.</summary>
public class MultipleLoginPopupServerData
{
    public string Id;
    public string Name;
    public string Fbid;
    public int ProfilePicId;
    public int Cash;
    public int AverageWordScore;
    public int CurrentLvl;
}

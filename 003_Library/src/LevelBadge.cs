/*
 * Displays the level string it is given in the badge's text field.
 */
using WELREREN;
using UnityEngine;

public class LevelBadge : MonoBehaviour
{

    [SerializeField]
    private WELRERENText textField;

    public void SetText(string level)
    {
        textField.text = level;
    }

}

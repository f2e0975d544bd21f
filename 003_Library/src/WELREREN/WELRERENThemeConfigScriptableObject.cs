/*
 * ScriptableObject asset holding two serialized lists, a theme list and a bundle name list, edited
 * in the Unity inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WELREREN
{
    [System.Serializable]
    public class WELRERENThemeConfigScriptableObject : ScriptableObject
    {
        [UnityEngine.SerializeField] public List<WELRERENThemes> theme;
        [UnityEngine.SerializeField] public List<string> bundleName;
    }
}

// Stand-in for the NativeEditBox plugin (a native text box over an input field): the submit hook the
// game subscribes to. A desktop player opens no native text box or keyboard, so the input field on the
// same object holds the text.
using System;
using UnityEngine;
using UnityEngine.UI;

public class NativeEditBox : MonoBehaviour
{
    public static Action OnSubmit;
    public void HideKeyboard() { }
    public void DestroyNative() { }

    public void ClearText()
    {
        var field = GetComponent<InputField>();
        if (field != null) field.text = "";
    }
}

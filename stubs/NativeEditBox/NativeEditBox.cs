// Stand-in for the NativeEditBox plugin (a native text box over an input field): the submit hook the
// game subscribes to. A desktop player opens no native keyboard, so there is none to hide.
using System;
using UnityEngine;

public class NativeEditBox : MonoBehaviour
{
    public static Action OnSubmit;
    public void HideKeyboard() { }
}

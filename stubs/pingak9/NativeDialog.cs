// Stand-in for the native popups plugin (pingak9): a confirm dialog is an object that holds its text
// and answers until it goes; nothing is shown, so no button is ever tapped on it.
using System;
using UnityEngine;

namespace pingak9
{
    public class MobileDialogConfirm : MonoBehaviour
    {
        internal string title, message, yesLabel, noLabel;
        internal Action yesAction, noAction;
    }

    public static class NativeDialog
    {
        public static void OpenDialog(string title, string message, string yes, string no, Action yesAction, Action noAction)
        {
            var dialog = new GameObject("MobileDialogConfirm").AddComponent<MobileDialogConfirm>();
            dialog.title = title; dialog.message = message; dialog.yesLabel = yes; dialog.noLabel = no;
            dialog.yesAction = yesAction; dialog.noAction = noAction;
            Debug.Log("NativeDialog.OpenDialog: " + title + " / " + message + " [" + yes + "] [" + no + "]");
        }
    }
}

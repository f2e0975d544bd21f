// Stand-in for the AdvancedInputField plugin (AdvancedInputFieldPlugin): an input field that holds its
// text and selection, takes the console's typing while selected and fires its events, and the native keyboard
// manager (a desktop player has no native keyboard). Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AdvancedInputFieldPlugin
{
    public enum EndEditReason { KEYBOARD_DONE }

    public static class Settings
    {
        public static bool SimulateMobileBehaviourInEditor { get; set; }
    }

    public class TextRenderer : MonoBehaviour { }

    public class AdvancedInputField : Selectable
    {
        [Serializable] public class ValueChangedEvent : UnityEvent<string> { }
        [Serializable] public class EndEditEvent : UnityEvent<string, EndEditReason> { }

        [SerializeField] string m_Text = "";
        public ValueChangedEvent OnValueChanged = new ValueChangedEvent();
        public EndEditEvent OnEndEdit = new EndEditEvent();

        public string Text
        {
            get => m_Text;
            set { value = value ?? ""; if (m_Text == value) return; m_Text = value; OnValueChanged.Invoke(value); }
        }
        public bool Selected => EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
        public virtual RectTransform TextAreaTransform => null;
        public virtual RectTransform TextContentTransform => null;

        // A desktop player's keyboard is the console: while the field is selected, the characters typed go into its text (a
        // backspace takes the last one off), and Return is the keyboard's Done: the editing ends, the field is let go and
        // raises its end-edit event.
        void Update()
        {
            if (!Selected || !interactable) return;
            foreach (char c in Input.inputString)
                if (c == '\r' || c == '\n')
                {
                    EventSystem.current.SetSelectedGameObject(null);
                    OnEndEdit.Invoke(Text, EndEditReason.KEYBOARD_DONE);
                    return;
                }
                else Text = c == '\b' ? Text.Substring(0, Math.Max(0, Text.Length - 1)) : Text + c;
        }

        // Sizing and alignment follow the text renderer; with nothing drawn there is nothing to fit.
        protected virtual void UpdateSize(TextRenderer textRenderer) { }
        protected virtual void UpdateTextAlignment(TextRenderer textRenderer) { }
        // The native text box is set up here in the plugin; a desktop player has none.
        protected void InitializeInputField() { }
    }

    // A desktop player shows no native keyboard: its height is never set and stays 0.
    public static class NativeKeyboardManager
    {
        static readonly List<Action<int>> heightListeners = new List<Action<int>>();
        public static bool isKeyboardHeightSet => false;
        public static int KeyboardHeight => 0;

        public static void AddKeyboardHeightChangedListener(Action<int> listener) => heightListeners.Add(listener);
        public static void RemoveKeyboardHeightChangedListener(Action<int> listener) => heightListeners.Remove(listener);
        public static void HideKeyboard() { }
    }
}

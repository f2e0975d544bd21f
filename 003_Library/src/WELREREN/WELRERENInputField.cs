/*
 * Subclass of the plugin's AdvancedInputField that exposes plain C# callbacks. Awake hooks the
 * base OnEndEdit and OnValueChanged events to private raisers, and OnDestroy unhooks the same
 * handlers. Submit fires only when editing ends with KEYBOARD_DONE, and every value change passes
 * the new string to OnTextChanged. Size and alignment updates are empty overrides, and both text
 * transforms come from serialized fields.
 */
using System;
using AdvancedInputFieldPlugin;
using UnityEngine;

namespace WELREREN
{
    [RequireComponent(typeof(RectTransform))]
    public class WELRERENInputField : AdvancedInputField
    {
        public delegate void OnTextChangedDelegate(string text);

        [SerializeField] private RectTransform _textAreaTransform;
        [SerializeField] private RectTransform _textContentTransform;

        public Action OnSubmit = null;
        public OnTextChangedDelegate OnTextChanged = null;

        private void RaiseOnSubmit()
        {
            OnSubmit?.Invoke();
        }

        private void RaiseOnTextChanged(string newValue)
        {
            OnTextChanged?.Invoke(newValue);
        }

        public string text
        {
            set => Text = value;
            get => Text;
        }

        /// <summary>
        /// Empty override, so the base sizing step does nothing for this field.
        /// </summary>
        protected override void UpdateSize(TextRenderer textRenderer)
        {
        }

        protected override void UpdateTextAlignment(TextRenderer textRenderer)
        {
        }

        public override RectTransform TextAreaTransform => _textAreaTransform;

        public override RectTransform TextContentTransform => _textContentTransform;

        /// <summary>
        /// base.Awake is not called here; listeners added here are removed in OnDestroy.
        /// </summary>
        protected override void Awake()
        {
            OnEndEdit.AddListener(OnEditEnd);
            OnValueChanged.AddListener(RaiseOnTextChanged);
        }

        protected override void Start()
        {
            // InitializeInputField runs before base.Start.
            InitializeInputField();
            base.Start();
        }

        protected override void OnDestroy()
        {
            OnEndEdit.RemoveListener(OnEditEnd);
            OnValueChanged.RemoveListener(RaiseOnTextChanged);
            base.OnDestroy();
        }

        public void OnEditEnd(string text, EndEditReason endEditReason)
        {
            if (endEditReason == AdvancedInputFieldPlugin.EndEditReason.KEYBOARD_DONE) RaiseOnSubmit();
        }
    }
}

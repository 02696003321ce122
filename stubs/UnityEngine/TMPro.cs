// Stand-in for TextMesh Pro (TMPro): text components, input fields and dropdowns, with only the members
// that src/ uses.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        private static TMP_InputField focused;
        private string textValue = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public ContentType contentType { get; set; }

        public string text
        {
            get { return textValue; }
            set
            {
                string newValue = value ?? "";
                if (textValue != newValue)
                {
                    textValue = newValue;
                    onValueChanged.Invoke(newValue);
                }
            }
        }

        public bool isFocused
        {
            get { return focused == this && isActiveAndEnabled; }
        }

        public override void Select()
        {
            focused = this;
        }

        public void ActivateInputField()
        {
            focused = this;
        }

        public void DeactivateInputField()
        {
            if (focused == this)
            {
                focused = null;
            }
        }

        public void ForceLabelUpdate()
        {
        }
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int valueIndex;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get { return valueIndex; }
            set
            {
                int newValue = options.Count == 0 ? 0 : System.Math.Max(0, System.Math.Min(value, options.Count - 1));
                if (valueIndex != newValue)
                {
                    valueIndex = newValue;
                    onValueChanged.Invoke(newValue);
                }
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            valueIndex = 0;
        }

        public void AddOptions(List<string> texts)
        {
            options.AddRange(texts.Select(t => new OptionData(t)));
        }

        public void AddOptions(List<OptionData> data)
        {
            options.AddRange(data);
        }

        public void RefreshShownValue()
        {
        }
    }
}

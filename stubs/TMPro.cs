// Stand-in for TextMesh Pro (TMPro): texts, input fields and dropdowns, raising their change events as TMP does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public bool readOnly;
        string texto = "";
        static TMP_InputField enfocado;

        public string text
        {
            get => texto;
            set
            {
                value = value ?? "";
                if (value == texto) return;
                texto = value;
                onValueChanged.Invoke(value);
            }
        }

        public bool isFocused => enfocado == this;
        /// <summary>
        /// Focus here is a static marker set at once and never cleared, while TMP's field takes
        /// focus through the event system and loses it on deselect.
        /// </summary>
        public void ActivateInputField() => enfocado = this;
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        int valor;

        public int value
        {
            get => valor;
            set
            {
                value = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (value == valor) return;
                valor = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            valor = 0;
        }

        public void AddOptions(List<string> nuevas) => options.AddRange(nuevas.Select(t => new OptionData(t)));
    }
}

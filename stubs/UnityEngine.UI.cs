// Stand-in for Unity's UnityEngine.UI: Button, Image and Toggle, without drawing.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// A plain field here, while Unity's isOn setter fires onValueChanged.
        /// </summary>
        public bool isOn;
    }
}

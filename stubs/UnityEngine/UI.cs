// Stand-in for Unity UI (UnityEngine.UI) and its EventSystem (UnityEngine.EventSystems): the widgets'
// state only, nothing is drawn. State lives in public or [SerializeField] fields, so Instantiate copies it.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class BaseEventData { }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        /// <summary>The first enabled EventSystem, like Unity's.</summary>
        public static EventSystem current
        {
            get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; }
        }
        GameObject selected;
        /// <summary>
        /// Only stores the object; Unity's EventSystem also sends deselect and select events to the
        /// old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => this.selected = selected;
        void OnEnable() { if (!systems.Contains(this)) systems.Add(this); }
        void OnDisable() => systems.Remove(this);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour { public Color color = Color.white; }
    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic { public string text = ""; }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject, null);
    }


    /// <summary>value stays in [minValue, maxValue]; changing a bound re-clamps it.</summary>
    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
        public float minValue { get => m_MinValue; set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; this.value = m_Value; } }
        /// <summary>
        /// Only clamps; Unity's Slider also rounds when wholeNumbers is on and raises
        /// onValueChanged, neither of which exists here.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
    }

    public class Toggle : Selectable { public bool isOn; }

    public class Scrollbar : Selectable { }

    public class Dropdown : Selectable { public int value; }

    public class InputField : Selectable
    {
        public string text = "";
        public Text textComponent;
        bool focused;
        public void ActivateInputField() => focused = interactable;
    }

    public class LayoutElement : UIBehaviour
    {
        public float minHeight = -1;
    }
}

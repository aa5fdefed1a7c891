// Stand-in for Unity's UI (UnityEngine.UI): the components the forms look up. A pointer click on a
// Button invokes onClick; nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Nothing is drawn or laid out except by GridLayoutGroup; VerticalLayoutGroup is empty, unlike
    /// Unity's.
    /// </summary>
    public class Graphic : MonoBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Image : Graphic
    {
        public Sprite overrideSprite { get; set; }
    }

    public class Text : Graphic
    {
        [SerializeField]
        private string m_Text = "";

        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Unity's Button also ignores non-left clicks and non-interactable buttons; this stub
            // checks only enabled.
            if (enabled) m_OnClick.Invoke();
        }
    }

    public class InputField : MonoBehaviour
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string m_Text = "";

        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text { get => m_Text; set => m_Text = value ?? ""; }

        public SubmitEvent onEndEdit => m_OnEndEdit;
    }

    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public bool horizontal { get; set; }

        public bool vertical { get; set; }

        public ScrollRectEvent onValueChanged => m_OnValueChanged;
    }

    public class VerticalLayoutGroup : MonoBehaviour
    {
    }

    /// <summary>Lays its active children out left to right in rows of constraintCount cells.</summary>
    public class GridLayoutGroup : MonoBehaviour
    {
        [SerializeField]
        private Vector2 m_CellSize = new Vector2(100, 100);

        [SerializeField]
        private int m_ConstraintCount = 1;

        private void Start()
        {
            SetLayout();
        }

        private void Update()
        {
            SetLayout();
        }

        private void SetLayout()
        {
            int i = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                child.localPosition = new Vector3((i % m_ConstraintCount + 0.5f) * m_CellSize.x, -(i / m_ConstraintCount + 0.5f) * m_CellSize.y);
                i++;
            }
        }
    }
}

// Stand-in for Unity's UI module (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// the widgets, click events and event system that the scripts touch.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction listeners;
        public void AddListener(UnityAction call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        /// <summary>
        /// No click invokes onClick in this stub, unlike Unity, where a pointer click on an
        /// interactable Button does.
        /// </summary>
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public ScaleMode uiScaleMode;
    }

    public class GraphicRaycaster : MonoBehaviour { }
}

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }
    public class StandaloneInputModule : MonoBehaviour { }
}

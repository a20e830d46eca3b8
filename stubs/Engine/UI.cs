// Stand-in for the Unity engine API (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): UI components, UnityEvent, pointer data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates the engine's UI layer: events whose persistent listeners run before runtime ones,
    /// UI components that only hold their properties, toggles that switch others off, and pointer
    /// data whose screen point is taken as a world point.
    /// </summary>
    public delegate void UnityAction();

    /// <summary>Persistent listeners (set up by the host, copied by Instantiate with their targets
    /// re-pointed) run first, then the runtime ones (not copied).</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private List<PersistentCall> _persistent = new List<PersistentCall>();

        private class PersistentCall
        {
            public Object Target;
            public string Method;
            public object Argument;
        }

        /// <summary>Host API, not the engine's: on Invoke, call methodName (public or not) on the
        /// target component, or on a GameObject target its own method if it has one, else SendMessage.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            _persistent.Add(new PersistentCall { Target = target, Method = methodName, Argument = argument });
        }

        protected void InvokePersistent()
        {
            foreach (var call in _persistent.ToArray())
            {
                if (!call.Target) continue;
                var m = call.Target is GameObject && call.Method != "SendMessage"
                    ? Messages.Find(typeof(GameObject), call.Method, call.Argument != null)
                    : Messages.Find(call.Target.GetType(), call.Method, call.Argument != null);
                if (m != null) Messages.Invoke(call.Target, m, call.Argument);
                else if (call.Target is GameObject go) go.SendMessage(call.Method, call.Argument);
                else Debug.LogError("UnityEvent: " + call.Target + " has no method " + call.Method);
            }
        }

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var c in _persistent)
                copy._persistent.Add(new PersistentCall
                {
                    Target = c.Target != null && map.TryGetValue(c.Target, out var t) ? t : c.Target,
                    Method = c.Method, Argument = c.Argument
                });
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private readonly List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { _calls.Add(call); }
        public void RemoveListener(UnityAction call) { _calls.Remove(call); }

        public void Invoke()
        {
            InvokePersistent();
            foreach (var call in _calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic { }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : MonoBehaviour
    {
        private Image _image;

        public bool interactable { get; set; } = true;

        /// <summary>The Image set here, else the Image on the same object.</summary>
        public Image image { get { return _image ? _image : GetComponent<Image>(); } set { _image = value; } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    /// <summary>Turning a toggle on turns the others of its group off.</summary>
    public class Toggle : Selectable
    {
        private bool _isOn;
        private ToggleGroup _group;

        public ToggleGroup group
        {
            get { return _group; }
            set { _group = value; if (_isOn && value) value.TurnOthersOff(this); }
        }

        public bool isOn
        {
            get { return _isOn; }
            // Unity raises onValueChanged on this toggle and on each toggle it switches off. This
            // stub changes the values without raising any event.
            set { _isOn = value; if (value && _group) _group.TurnOthersOff(this); }
        }

        internal void SetSilently(bool value) { _isOn = value; }
    }

    public class ToggleGroup : MonoBehaviour
    {
        private IEnumerable<Toggle> Toggles()
        {
            return EngineHost.components.OfType<Toggle>().Where(t => !t.destroyed && t.group == this).ToList();
        }

        public void SetAllTogglesOff() { foreach (var t in Toggles()) t.SetSilently(false); }

        internal void TurnOthersOff(Toggle on) { foreach (var t in Toggles()) if (t != on) t.SetSilently(false); }
    }

    public class LayoutElement : MonoBehaviour
    {
        public float preferredHeight { get; set; } = -1;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    /// <summary>The host fills position (screen space = world space) and pressEventCamera.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Camera : Behaviour { }

    public static class RectTransformUtility
    {
        /// <summary>Screen space is world space: local = (screen - world position) / lossy scale.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera argument is ignored and the result is always true. Unity casts a ray from
            // the camera onto the rectangle's plane and returns false when the ray misses it.
            localPoint = Transform.Div((Vector3)screenPoint - rect.position, rect.lossyScale);
            return true;
        }
    }
}

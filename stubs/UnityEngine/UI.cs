// Stands in for the Unity engine's UI: texts, images, buttons, sliders, toggles, their events, and
// the event system's ExecuteEvents.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public class BaseEventData { }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        // Calls the functor on each active, enabled component of the target that implements T.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            bool sent = false;
            if (target == null || !target.activeInHierarchy) return false;
            foreach (var handler in target.GetComponents<T>())
            {
                var b = handler as Behaviour;
                if (b != null && !b.enabled) continue;
                // An exception from the functor escapes here, whereas Unity's ExecuteEvents logs
                // it and goes on to the next handler.
                functor(handler, eventData);
                sent = true;
            }
            return sent;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
        public override string ToString() { return "text \"" + text + "\""; }
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public override string ToString() { return "sprite " + (sprite != null ? sprite.name : "none") + " alpha " + color.a.ToString("0.00", CultureInfo.InvariantCulture); }
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public Image image { get { return GetComponent<Image>(); } }

        // A tap: it counts only on an active, enabled button.
        public void Click()
        {
            if (enabled && gameObject.activeInHierarchy) onClick.Invoke();
        }

        public override string ToString() { return "button " + (enabled ? "enabled" : "disabled"); }
    }

    public class Slider : MonoBehaviour
    {
        public float minValue, maxValue = 1;
        float current;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get { return current; }
            set
            {
                value = System.Math.Max(minValue, System.Math.Min(maxValue, value));
                if (value == current) return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }

        public override string ToString() { return "slider " + current.ToString(CultureInfo.InvariantCulture) + " of " + minValue + ".." + maxValue; }
    }

    public class Toggle : MonoBehaviour
    {
        bool on;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get { return on; }
            set
            {
                if (value == on) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }

        public override string ToString() { return "toggle " + (on ? "on" : "off"); }
    }
}

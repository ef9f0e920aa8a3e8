// Stands in for a user's hand on the UI: the console's click, set and pointer commands.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    internal static class UIConsole
    {
        static bool Fail(GameObject go, string why) { Host.Out.WriteLine(go.name + ": " + why); return false; }

        static bool Usable(Selectable s) => s.IsActive() && s.IsInteractable();

        // Button: onClick; Toggle: flips isOn.
        public static bool Click(GameObject go)
        {
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            Selectable s = (Selectable)button ?? toggle;
            if (s == null) return Fail(go, "no Button or Toggle to click");
            if (!Usable(s)) return Fail(go, s.GetType().Name + " is not interactable");
            if (button != null) button.onClick.Invoke();
            else toggle.isOn = !toggle.isOn;
            return true;
        }

        // Slider.value, Toggle.isOn, InputField.text (then onEndEdit).
        public static bool Set(GameObject go, string value)
        {
            Selectable s = go.GetComponents<Selectable>().FirstOrDefault(c => c is Slider || c is Toggle || c is InputField);
            if (s == null) return Fail(go, "no Slider, Toggle or InputField to set");
            if (!Usable(s)) return Fail(go, s.GetType().Name + " is not interactable");
            switch (s)
            {
                case Slider slider:
                    if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return Fail(go, "Slider value is not a number: " + value);
                    slider.value = f;
                    break;
                case Toggle toggle:
                    if (!bool.TryParse(value, out bool on)) return Fail(go, "Toggle value is not true or false: " + value);
                    toggle.isOn = on;
                    break;
                case InputField field:
                    field.text = value;
                    field.onEndEdit.Invoke(field.text);
                    break;
            }
            return true;
        }

        // Sends one pointer event to every enabled handler on the object, as Unity's ExecuteEvents does.
        public static bool Pointer(GameObject go, string evt, string button)
        {
            if (!Enum.TryParse(button ?? "left", true, out PointerEventData.InputButton b) || !Enum.IsDefined(b))
                return Fail(go, "unknown button " + button + " (left, right, middle)");
            Canvas canvas = Canvas.Root(go.transform);
            var rt = go.transform as RectTransform;
            var data = new PointerEventData(EventSystem.current)
            {
                button = b,
                // A drag reports where the mouse is; the other events the object's centre.
                position = evt == "drag" || rt == null ? (Vector2)Input.mousePosition : Canvas.ScreenRect(rt).center,
                pressEventCamera = canvas != null ? canvas.eventCamera : Camera.main,
                pointerPress = evt == "enter" || evt == "exit" ? null : go,
            };
            switch (evt)
            {
                case "enter": return Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
                case "exit": return Send<IPointerExitHandler>(go, h => h.OnPointerExit(data));
                case "down": return Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
                case "up": return Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                case "click": return Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
                case "drag": return Send<IDragHandler>(go, h => h.OnDrag(data));
                default: return Fail(go, "unknown pointer event " + evt + " (enter, exit, down, up, click, drag)");
            }
        }

        static bool Send<T>(GameObject go, Action<T> call)
        {
            var handlers = go.GetComponents<Component>().Where(c => c is T && c.Enabled).Cast<T>().ToArray();
            if (handlers.Length == 0) return Fail(go, "no " + typeof(T).Name);
            foreach (T h in handlers) call(h);
            return true;
        }
    }
}

// Stand-in for the device's screen and keys: typed commands stand for taps, drags and keys, and `show`
// prints what the screen shows (see the README, "Start").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class TypedInput
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Registers the scenes in build order, loads scene 0 and plays the commands of input.</summary>
        public static void Run(IEnumerable<(string Name, Action Build)> scenes, TextReader input)
        {
            Start(scenes);
            string line;
            while (!Runtime.QuitRequested && (line = input.ReadLine()) != null) Command(line);
        }

        public static void Start(IEnumerable<(string Name, Action Build)> scenes)
        {
            Runtime.Reset(scenes);
            Runtime.LoadNow(0);
            Runtime.Frame();
            Runtime.Frame();
        }

        /// <summary>Carries out one command line, then runs one frame.</summary>
        public static void Command(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (parts[0])
                {
                    case "tap": Tap(Find(parts[1])); break;
                    case "drag": Drag(Find(parts[1]), float.Parse(parts[2], Inv), float.Parse(parts[3], Inv)); break;
                    case "key": Input.PressKey(Enum.Parse<KeyCode>(parts[1], true)); break;
                    case "wait": for (int i = (int)Math.Round(double.Parse(parts[1], Inv) * Time.FrameRate); i > 1 && !Runtime.QuitRequested; i--) Runtime.Frame(); break;
                    case "show": Console.Write(Show()); break;
                    case "quit": Runtime.QuitRequested = true; return;
                    default: Console.WriteLine($"unknown command: {parts[0]}"); return;
                }
            }
            catch (NoObject) { Console.WriteLine("no object"); return; }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
            {
                Console.WriteLine($"bad command: {line}");
                return;
            }
            if (!Runtime.QuitRequested) Runtime.Frame();
        }

        class NoObject : Exception { }

        static List<GameObject> Active() => Runtime.LiveObjects().Where(g => g.activeInHierarchy).ToList();

        static GameObject Find(string name)
        {
            int n = 1, hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
            else n = 1;
            return Active().Where(g => g.name == name).Skip(n - 1).FirstOrDefault() ?? throw new NoObject();
        }

        static Vector2 ScreenPoint(GameObject g)
        {
            var cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(g.transform.position) : Vector2.zero;
        }

        static IEnumerable<GameObject> SelfAndParents(GameObject g)
        {
            for (var t = g.transform; t != null; t = t.parent) yield return t.gameObject;
        }

        static void Tap(GameObject g)
        {
            // No raycast is made, so raycastTarget and anything drawn on top are ignored, unlike
            // Unity's event system, where only the topmost raycast target under the pointer gets
            // the click.
            var data = new PointerEventData { position = ScreenPoint(g), enterEventCamera = Camera.main };
            Input.mousePosition = data.position;
            var toggle = g.GetComponent<Toggle>();
            if (toggle != null && toggle.isActiveAndEnabled && toggle.IsInteractable()) { Guard(() => toggle.isOn = !toggle.isOn); return; }
            // A Button on a parent wins over a click handler nearer the tapped object, and a
            // Toggle is looked for only on the tapped object itself. Unity's event system instead
            // sends the click to the nearest object up the hierarchy that has any
            // IPointerClickHandler.
            var button = SelfAndParents(g).Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null && b.isActiveAndEnabled && b.IsInteractable());
            if (button != null) { Guard(button.Press); return; }
            var target = SelfAndParents(g).FirstOrDefault(o => o.GetComponents<IPointerClickHandler>().Length > 0);
            if (target == null) { Console.WriteLine("nothing to tap"); return; }
            foreach (var h in target.GetComponents<IPointerClickHandler>()) Guard(() => h.OnPointerClick(data));
        }

        /// <summary>As Unity's event system does, an exception in a handler is logged and the game goes on.</summary>
        static void Guard(Action handler)
        {
            try { handler(); } catch (Exception e) { Runtime.LogException(e); }
        }

        static void Drag(GameObject g, float x, float y)
        {
            // The target is the nearest object with any begin, drag or end handler, and the drag
            // begins at once. Unity's event system picks the nearest object with an IDragHandler
            // and begins the drag only once the pointer passes the drag threshold.
            var target = SelfAndParents(g).FirstOrDefault(o => o.GetComponents<IEventSystemHandler>()
                .Any(h => h is IBeginDragHandler || h is IDragHandler || h is IEndDragHandler));
            if (target == null) { Console.WriteLine("nothing to drag"); return; }
            var start = ScreenPoint(g);
            var data = new PointerEventData { position = start, enterEventCamera = Camera.main };
            Input.mousePosition = start;
            foreach (var h in target.GetComponents<IBeginDragHandler>()) Guard(() => h.OnBeginDrag(data));
            const int steps = 10;
            for (int i = 1; i <= steps; i++)
            {
                var cam = Camera.main;
                Vector2 end = cam != null ? (Vector2)cam.WorldToScreenPoint(new Vector3(x, y, 0)) : new Vector2(x, y);
                var next = start + (end - start) * (i / (float)steps);
                data = new PointerEventData { position = next, delta = next - data.position, enterEventCamera = cam };
                Input.mousePosition = next;
                foreach (var h in target.GetComponents<IDragHandler>()) Guard(() => h.OnDrag(data));
                Runtime.Frame();
            }
            foreach (var h in target.GetComponents<IEndDragHandler>()) Guard(() => h.OnEndDrag(data));
        }

        /// <summary>The screen: the scene's name, then a line for each active object that shows something.</summary>
        public static string Show()
        {
            var w = new StringWriter();
            w.WriteLine($"scene: {Runtime.ActiveScene?.Name}");
            var active = Active();
            var counts = active.GroupBy(g => g.name).ToDictionary(x => x.Key, x => x.Count());
            var seen = new Dictionary<string, int>();
            foreach (var g in active)
            {
                seen[g.name] = seen.TryGetValue(g.name, out int k) ? k + 1 : 1;
                var parts = new List<string>();
                var text = g.GetComponent<Text>();
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) parts.Add($"\"{text.text}\"");
                var image = g.GetComponent<Image>();
                var sprite = image != null ? image.overrideSprite ?? image.sprite : g.GetComponent<SpriteRenderer>()?.sprite;
                if (sprite != null) parts.Add($"[{sprite.name}]");
                var button = g.GetComponent<Button>();
                if (button != null) parts.Add(button.IsInteractable() ? "button" : "button off");
                var toggle = g.GetComponent<Toggle>();
                if (toggle != null) parts.Add(toggle.isOn ? "toggle on" : "toggle off");
                var animator = g.GetComponent<Animator>();
                if (animator != null && animator.GetBool("OneWay")) parts.Add("open");
                if (animator != null && animator.GetBool("Hide")) parts.Add("hidden");
                if (animator != null && animator.GetBool("Active")) parts.Add("active");
                if (parts.Count == 0) continue;
                var name = counts[g.name] > 1 ? $"{g.name}#{seen[g.name]}" : g.name;
                var p = g.transform.position;
                w.WriteLine($"{name} @({p.x.ToString("0.##", Inv)},{p.y.ToString("0.##", Inv)}) {string.Join(" ", parts)}");
            }
            return w.ToString();
        }
    }
}

// Stand-in for the Unity engine's player loop, the touch screen and the display: runs frames of 1/60 s
// of simulated time and takes the commands wait, tap, type, touch, move, release, swipe, key, camera,
// look and quit (one a line) from the start or from the tests. An instance that plays with another
// (realTime) gives each frame its real time, so that both keep pace.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Unity's PlayerLoop in UnityEngine.LowLevel reads and sets the order of the engine's update
    /// systems. This class instead steps frames itself and feeds them scripted touches, keys, taps
    /// and text.
    /// </summary>
    public static class PlayerLoop
    {
        internal static bool sQuit;
        internal static int sExceptions;
        public static bool realTime;
        static readonly System.Diagnostics.Stopwatch sClock = System.Diagnostics.Stopwatch.StartNew();
        static double sDue;

        public static void Reset()
        {
            Engine.Reset();
            Input.sTouches.Clear();
            Input.sKeysDown.Clear();
            Time.timeScale = 1f;
            Time.realtimeSinceStartup = 0f;
            realTime = false;
            sQuit = false;
            sExceptions = 0;
        }

        public static void Step()
        {
            if (realTime) Pace();
            else if (WWW.sPending > 0) System.Threading.Thread.Sleep((int)(Time.unscaledDeltaTime * 1000));
            Time.realtimeSinceStartup += Time.unscaledDeltaTime;
            Engine.Frame();
            for (int i = Input.sTouches.Count - 1; i >= 0; i--)
            {
                Touch t = Input.sTouches[i];
                if (t.phase == TouchPhase.Ended) { Input.sTouches.RemoveAt(i); continue; }
                t.phase = TouchPhase.Stationary;
                Input.sTouches[i] = t;
            }
            Input.sKeysDown.Clear();
        }

        /// <summary>
        /// Waits until this frame is due; a frame late by more than a quarter second starts the count again.
        /// </summary>
        static void Pace()
        {
            sDue += Time.unscaledDeltaTime;
            double wait = sDue - sClock.Elapsed.TotalSeconds;
            if (wait > 0) System.Threading.Thread.Sleep((int)(wait * 1000));
            else if (wait < -0.25) sDue = sClock.Elapsed.TotalSeconds;
        }

        public static void Wait(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / Time.unscaledDeltaTime);
            for (int i = 0; i < frames && !sQuit; i++) Step();
        }

        public static void Touch(float x, float y) { SetTouch(new Vector2(x, y), TouchPhase.Began); Step(); }
        public static void Move(float x, float y) { SetTouch(new Vector2(x, y), TouchPhase.Moved); Step(); }
        public static void Release()
        {
            if (Input.sTouches.Count == 0) return;
            SetTouch(Input.sTouches[0].position, TouchPhase.Ended);
            Step();
        }

        static void SetTouch(Vector2 pos, TouchPhase phase)
        {
            Input.sTouches.Clear();
            Input.sTouches.Add(new Touch { position = pos, phase = phase });
            Input.mousePosition = pos;
        }

        public static void Swipe(float x1, float y1, float x2, float y2, float seconds)
        {
            Touch(x1, y1);
            int frames = Math.Max(1, Mathf.RoundToInt(seconds / Time.unscaledDeltaTime));
            for (int i = 1; i <= frames; i++) Move(x1 + (x2 - x1) * i / frames, y1 + (y2 - y1) * i / frames);
            Release();
        }

        public static void Key(string key) { Input.sKeysDown.Add(key); Step(); }

        static IEnumerable<(GameObject go, string path)> Walk(GameObject go, string path)
        {
            if (go.mDestroyed || !go.activeSelf) yield break;
            path = path == null ? go.name : path + "/" + go.name;
            yield return (go, path);
            foreach (Transform child in go.mTransform.mChildren.ToArray())
                foreach (var x in Walk(child.gameObject, path)) yield return x;
        }

        static IEnumerable<(GameObject go, string path)> Scene() { return Engine.sRoots.ToArray().SelectMany(r => Walk(r, null)); }

        static bool Tappable(GameObject go)
        {
            return go.GetComponent<Selectable>() != null || go.GetComponent<EventTrigger>() != null
                || go.GetComponent<IPointerClickHandler>() != null || go.GetComponent<IPointerDownHandler>() != null
                || go.mComponents.Any(c => c is MonoBehaviour && c.GetType().GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null);
        }

        static GameObject Named(string name, Func<GameObject, bool> filter)
        {
            return Scene().Where(x => (x.go.name == name || x.path.EndsWith("/" + name)) && filter(x.go)).Select(x => x.go).LastOrDefault();
        }

        public static bool Tap(string name)
        {
            GameObject go = Named(name, Tappable);
            if (go == null) { Console.WriteLine("no active object " + name + " to tap"); return false; }
            Selectable s = go.GetComponent<Selectable>();
            if (s != null && !s.interactable) { Console.WriteLine(name + " is not interactable"); return false; }
            Vector3 p = go.transform.position;
            PointerEventData data = new PointerEventData { position = new Vector2(p.x + Screen.width / 2f, p.y + Screen.height / 2f) };
            // The pointer events go only to this object's own components, in a fixed order, with
            // no raycast. Unity's EventSystem finds the target by raycast and sends each event to
            // the nearest handler among the object and its parents.
            foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            if (trigger != null && trigger.enabled)
                foreach (EventTriggerType type in new[] { EventTriggerType.PointerDown, EventTriggerType.PointerUp, EventTriggerType.PointerClick })
                    foreach (EventTrigger.Entry e in trigger.triggers.ToArray()) if (e.eventID == type) e.callback.Invoke(data);
            foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
            if (go.GetComponent<Button>() is Button b) b.onClick.Invoke();
            if (go.GetComponent<Toggle>() is Toggle t) t.isOn = !t.isOn;
            // Unity sends OnMouseDown only to objects whose collider is under the pointer. Here
            // every component of the tapped object gets it, and no collider is needed.
            foreach (Component c in go.mComponents.ToArray()) Engine.CallMessage(c, "OnMouseDown");
            Step();
            return true;
        }

        public static bool Type(string name, string text)
        {
            GameObject go = Named(name, g => g.GetComponent<InputField>() != null || g.GetComponent<Slider>() != null || g.GetComponent<Dropdown>() != null);
            if (go == null) { Console.WriteLine("no active input field, slider or dropdown " + name); return false; }
            if (go.GetComponent<Slider>() is Slider slider) slider.value = F(text);
            else if (go.GetComponent<Dropdown>() is Dropdown dropdown) dropdown.value = (int)F(text);
            else
            {
                InputField field = go.GetComponent<InputField>();
                field.text = text;
                field.onEndEdit.Invoke(text);
            }
            Step();
            return true;
        }

        public static string Look()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var (go, path) in Scene())
            {
                if (go.GetComponentInParent<Canvas>() == null) continue;
                string text = go.GetComponent<InputField>()?.text ?? go.GetComponent<Text>()?.text;
                bool tap = Tappable(go);
                if (string.IsNullOrEmpty(text) && !tap) continue;
                sb.Append(new string(' ', 2 * path.Count(ch => ch == '/')));
                sb.Append(tap ? "[" + go.name + "]" : go.name);
                if (!string.IsNullOrEmpty(text)) sb.Append(": \"" + text.Replace("\n", "\\n") + "\"");
                sb.AppendLine();
            }
            return sb.ToString();
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        public static void Execute(string line)
        {
            string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0].StartsWith("#")) return;
            switch (a[0])
            {
                case "wait": Wait(F(a[1])); break;
                case "tap": Tap(string.Join(" ", a.Skip(1))); break;
                case "type": Type(a[1], string.Join(" ", a.Skip(2))); break;
                case "touch": Touch(F(a[1]), F(a[2])); break;
                case "move": Move(F(a[1]), F(a[2])); break;
                case "release": Release(); break;
                case "swipe": Swipe(F(a[1]), F(a[2]), F(a[3]), F(a[4]), F(a[5])); break;
                case "key": Key(a[1]); break;
                case "camera": WebCamTexture.imageFile = string.Join(" ", a.Skip(1)); break;
                case "look": Console.Write(Look()); break;
                case "quit": sQuit = true; break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }

        public static void Run(TextReader commands)
        {
            string line;
            while (!sQuit && (line = commands.ReadLine()) != null) Execute(line);
        }
    }
}

// Stand-in for the Unity engine: the player loop that the engine runs inside the real player.
// It sends the MonoBehaviour messages in the engine's order, steps coroutines, delivers the
// keyboard events that the player queues and keeps the text lines the last repaint drew.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Event> keyEvents = new List<Event>();
        internal static readonly List<Event> frameEvents = new List<Event>();
        internal static readonly List<KeyCode> keysUp = new List<KeyCode>();
        internal static readonly List<string> drawing = new List<string>();
        /// <summary>The finger's moves the player queued: a position, or null for the lift. The
        /// engine takes one a frame, as a finger's moves arrive.</summary>
        private static readonly Queue<Vector2?> fingerMoves = new Queue<Vector2?>();
        private static readonly Queue<bool> focusChanges = new Queue<bool>();
        /// <summary>The touch (and the mouse it moves) that Input reports on this frame.</summary>
        internal static Touch? touch;
        /// <summary>Where the finger was last: the mouse stays there once it is lifted.</summary>
        internal static Vector2 pointer;
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastFrame;
        private static bool focusSent;

        /// <summary>The text lines that the last repaint drew with GUI labels.</summary>
        public static IList<string> Screen { get; private set; } = new List<string>();

        /// <summary>True once the code has called Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Types text into the focused text field in one key event.</summary>
        public static void Type(string text)
        {
            keyEvents.Add(new Event { type = EventType.KeyDown, typed = text });
        }

        /// <summary>Presses and releases a key.</summary>
        public static void Press(KeyCode key)
        {
            keyEvents.Add(new Event { type = EventType.KeyDown, keyCode = key });
            keyEvents.Add(new Event { type = EventType.KeyUp, keyCode = key });
        }

        /// <summary>Puts a finger down at a screen point, or moves the one that is down there.</summary>
        public static void Finger(Vector2 screenPoint)
        {
            fingerMoves.Enqueue(screenPoint);
        }

        /// <summary>Lifts the finger.</summary>
        public static void Lift()
        {
            fingerMoves.Enqueue(null);
        }

        /// <summary>Leaves the game as the device's home button does (false), or comes back to it
        /// (true).</summary>
        public static void Focus(bool focus)
        {
            focusChanges.Enqueue(focus);
        }

        /// <summary>The touch of this frame: Began where the finger went down, Moved or Stationary
        /// while it stays, Ended on the frame it is lifted; none once it is up.</summary>
        private static void NextTouch()
        {
            bool down = touch.HasValue && touch.Value.phase != TouchPhase.Ended;
            if (fingerMoves.Count == 0)
            {
                touch = down ? new Touch { position = touch.Value.position, deltaTime = Time.deltaTime, phase = TouchPhase.Stationary } : (Touch?)null;
                return;
            }
            Vector2? move = fingerMoves.Dequeue();
            if (!down && move.HasValue) touch = new Touch { position = move.Value, deltaTime = Time.deltaTime, phase = TouchPhase.Began };
            else if (down && move.HasValue) touch = new Touch { position = move.Value, deltaPosition = move.Value - touch.Value.position, deltaTime = Time.deltaTime, phase = TouchPhase.Moved };
            else if (down) touch = new Touch { position = touch.Value.position, deltaTime = Time.deltaTime, phase = TouchPhase.Ended };
            if (touch.HasValue) pointer = touch.Value.position;
        }

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, the GUI passes, then
        /// the destruction of what was destroyed during the frame.</summary>
        public static void RunFrame()
        {
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = (float)(now - lastFrame) * Time.timeScale;
            Time.time += Time.deltaTime;
            lastFrame = now;
            frameEvents.Clear();
            frameEvents.AddRange(keyEvents);
            keyEvents.Clear();
            keysUp.Clear();
            foreach (Event e in frameEvents)
                if (e.type == EventType.KeyUp) keysUp.Add(e.keyCode);
            NextTouch();

            foreach (Behaviour b in Live())
            {
                if (b.state != 1 || !b.enabled) continue;
                b.state = 2;
                Invoke(b, "Start", null);
            }
            if (!focusSent)
            {
                focusSent = true;
                Broadcast("OnApplicationFocus", true);
            }
            // Leaving: the focus goes, then the application pauses; coming back, the reverse.
            if (focusChanges.Count > 0)
            {
                if (focusChanges.Dequeue())
                {
                    Broadcast("OnApplicationPause", false);
                    Broadcast("OnApplicationFocus", true);
                }
                else
                {
                    Broadcast("OnApplicationFocus", false);
                    Broadcast("OnApplicationPause", true);
                }
            }
            Message("Update");
            ResumeCoroutines(false);
            Message("LateUpdate");
            foreach (Event e in frameEvents)
            {
                GuiPass(new Event { type = EventType.Layout });
                GuiPass(e);
            }
            GuiPass(new Event { type = EventType.Layout });
            drawing.Clear();
            GuiPass(new Event { type = EventType.Repaint });
            Screen = drawing.ToArray();
            ResumeCoroutines(true);
            foreach (Object o in pendingDestroy.ToArray()) DestroyNow(o);
            pendingDestroy.Clear();
        }

        /// <summary>Sends OnApplicationQuit to every behaviour, as the engine does before it ends.</summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        private static void GuiPass(Event e)
        {
            Event.current = e;
            foreach (Behaviour b in Live())
                if (b.state == 2 && b.enabled) Invoke(b, "OnGUI", null);
            Event.current = null;
        }

        private static List<Behaviour> Live()
        {
            List<Behaviour> live = new List<Behaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is Behaviour && !c.destroyed) live.Add((Behaviour)c);
            }
            return live;
        }

        private static void Message(string name)
        {
            foreach (Behaviour b in Live())
                if (b.state == 2 && b.enabled && !b.destroyed) Invoke(b, name, null);
        }

        private static void Broadcast(string name, object arg)
        {
            foreach (Behaviour b in Live()) Invoke(b, name, arg);
        }

        internal static void Awaken(Behaviour b)
        {
            if (b.state != 0) return;
            b.state = 1;
            Invoke(b, "Awake", null);
            if (b.enabled) Invoke(b, "OnEnable", null);
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null) continue;
                if (b.state == 0) Awaken(b);
                else if (b.enabled) Invoke(b, "OnEnable", null);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour && c.state > 0 && ((Behaviour)c).enabled) Invoke(c, "OnDisable", null);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                go.transform.parent = null;
                objects.Remove(go);
            }
            Component comp = obj as Component;
            if (comp != null && comp.owner != null)
            {
                if (comp is Behaviour && comp.state > 0)
                {
                    if (comp.owner.activeInHierarchy && ((Behaviour)comp).enabled) Invoke(comp, "OnDisable", null);
                    Invoke(comp, "OnDestroy", null);
                }
                if (comp is MonoBehaviour) ((MonoBehaviour)comp).StopAllCoroutines();
                if (!(comp is Transform)) comp.owner.components.Remove(comp);
            }
            obj.destroyed = true;
        }

        /// <summary>Calls a message method by name, as the engine does: any visibility, declared
        /// on the class or a base, with or without the one argument.</summary>
        internal static bool Invoke(Component target, string name, object arg)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
            }
            catch (TargetInvocationException e)
            {
                // The engine logs an exception thrown by a message and goes on with the frame.
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract) { found = m; break; }
            }
            methods[key] = found;
            return found;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                bool waitsForEnd = c.waitingFor is WaitForEndOfFrame;
                if (waitsForEnd != endOfFrame) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.waitingFor is WaitForSeconds && Time.time < c.resumeAt) continue;
                if (c.waitingFor is Coroutine && !((Coroutine)c.waitingFor).done) continue;
                if (c.waitingFor is WWW && !((WWW)c.waitingFor).isDone) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Step(Coroutine c)
        {
            if (c.done) return;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                return;
            }
            c.waitingFor = c.routine.Current;
            if (c.waitingFor is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)c.waitingFor).seconds;
        }
    }
}

// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions, Time and Input (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (go == null || !go.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            EngineHost.coroutines.Add(c);
            c.Step();
            return c;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone is fixed at true and progress at 1 in this stub, unlike Unity, where both follow
        /// the running operation until it finishes.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal bool done;
        internal int stepped;

        internal bool Ready()
        {
            switch (wait)
            {
                case WaitForSeconds _: return EngineHost.now >= until - 1e-9;
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        internal void Step()
        {
            stepped = EngineHost.frame;
            while (!done)
            {
                if (stack.Count == 0) { done = true; return; }
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!moved) { stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                wait = top.Current;
                if (wait is WaitForSeconds w) until = EngineHost.now + w.seconds;
                return;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return EngineHost.FrameTime; } }
        public static float time { get { return (float)EngineHost.now; } }
        /// <summary>
        /// realtimeSinceStartup returns the same clock as time in this stub, while Unity's keeps
        /// counting real time regardless of timeScale.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)EngineHost.now; } }
        public static int frameCount { get { return EngineHost.frame; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319 }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public TouchPhase phase { get; internal set; }
        public int tapCount { get; internal set; }
    }

    public static class Input
    {
        static readonly List<Touch> pendingTouches = new List<Touch>();
        static readonly List<KeyValuePair<bool, Vector2>> pendingMouse = new List<KeyValuePair<bool, Vector2>>();
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        static readonly Dictionary<int, Vector2> lastTouch = new Dictionary<int, Vector2>();
        static Touch[] current = new Touch[0];
        static bool mouseDown, mouseUp;
        static Vector3 mouse;

        internal static void QueueTouch(Vector2 position, TouchPhase phase, int fingerId)
        {
            Vector2 delta = phase != TouchPhase.Began && lastTouch.TryGetValue(fingerId, out Vector2 last) ? position - last : Vector2.zero;
            lastTouch[fingerId] = position;
            // tapCount is always 1 in this stub, whereas Unity counts quick successive taps at the
            // same spot.
            pendingTouches.Add(new Touch { fingerId = fingerId, position = position, phase = phase, deltaPosition = delta, tapCount = 1 });
        }
        internal static void QueueMouse(bool down, Vector2 position) { pendingMouse.Add(new KeyValuePair<bool, Vector2>(down, position)); }
        internal static void QueueKey(KeyCode key) { pendingKeys.Add(key); }

        internal static void BeginFrame()
        {
            current = pendingTouches.ToArray();
            pendingTouches.Clear();
            mouseDown = pendingMouse.Any(m => m.Key);
            mouseUp = pendingMouse.Any(m => !m.Key);
            if (pendingMouse.Count > 0) mouse = pendingMouse[pendingMouse.Count - 1].Value;
            pendingMouse.Clear();
            keys.Clear();
            keys.UnionWith(pendingKeys);
            pendingKeys.Clear();
        }
        internal static void Clear()
        {
            pendingTouches.Clear();
            pendingMouse.Clear();
            pendingKeys.Clear();
            keys.Clear();
            lastTouch.Clear();
            current = new Touch[0];
            mouseDown = mouseUp = false;
            mouse = Vector3.zero;
        }

        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }
        /// <summary>
        /// Only button 0 can report a press or release in this stub, while Unity also reports the
        /// right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
    }
}

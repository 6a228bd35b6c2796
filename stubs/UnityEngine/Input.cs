// Stand-in for the Unity engine: Input, fed only through Engine.Touch and Engine.Key.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        X = 120,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        private static readonly Queue<Touch> _touchQueue = new Queue<Touch>();
        private static readonly List<KeyCode> _keyQueue = new List<KeyCode>();
        private static Touch[] _touches = new Touch[0];
        private static List<KeyCode> _down = new List<KeyCode>(), _up = new List<KeyCode>();
        private static bool _mouseDown;

        public static int touchCount
        {
            get { return _touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && _mouseDown;
        }

        public static bool GetButton(string buttonName)
        {
            // Only the name Fire1 is recognised, and it follows the queued touch; any other name
            // gives false, while Unity reads the buttons set up in its input manager.
            return buttonName == "Fire1" && _mouseDown;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _up.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            // Always 0 in this stub, whatever the axis name, unlike Unity, which returns the
            // configured axis value.
            return 0f;
        }

        internal static void AddTouch(TouchPhase phase, Vector2 position)
        {
            _touchQueue.Enqueue(new Touch { fingerId = 0, position = position, phase = phase });
        }

        internal static void AddKey(KeyCode key)
        {
            _keyQueue.Add(key);
        }

        // One queued touch per frame; queued keys are down this frame and up the next.
        internal static void NextFrame()
        {
            _touches = _touchQueue.Count > 0 ? new[] { _touchQueue.Dequeue() } : new Touch[0];
            if (_touches.Length > 0)
            {
                mousePosition = new Vector3(_touches[0].position.x, _touches[0].position.y);
                _mouseDown = _touches[0].phase != TouchPhase.Ended && _touches[0].phase != TouchPhase.Canceled;
            }
            _up = _down;
            _down = new List<KeyCode>(_keyQueue);
            _keyQueue.Clear();
        }

        internal static void Reset()
        {
            _touchQueue.Clear();
            _keyQueue.Clear();
            _touches = new Touch[0];
            _down = new List<KeyCode>();
            _up = new List<KeyCode>();
            _mouseDown = false;
            mousePosition = Vector3.zero;
        }
    }
}

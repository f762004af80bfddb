// Stands in for UnityEngine.Input, Touch, TouchPhase and KeyCode: one touch (also seen as mouse button 0) and keys, set by the EngineLoop.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    // Unity's values; Escape is the phone's back key.
    public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Wanted state, set by the EngineLoop between frames.
        static bool s_wantTouch;
        static Vector2 s_wantPos;
        static readonly HashSet<KeyCode> s_pressedKeys = new HashSet<KeyCode>();
        // This frame's state.
        static bool s_touching, s_began, s_ended;
        static Vector2 s_pos, s_delta;
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();

        internal static void SetTouch(bool pressed, Vector2 pos) { s_wantTouch = pressed; s_wantPos = pos; }
        internal static void PressKey(KeyCode key) { s_pressedKeys.Add(key); }

        internal static void Reset()
        {
            s_wantTouch = s_touching = s_began = s_ended = false;
            s_pressedKeys.Clear(); s_down.Clear();
        }

        // Start of a frame: a pressed key is down for that one frame.
        internal static void NewFrame()
        {
            s_down.Clear();
            s_down.UnionWith(s_pressedKeys);
            s_pressedKeys.Clear();

            s_began = s_wantTouch && !s_touching;
            s_ended = !s_wantTouch && s_touching;
            s_delta = s_wantTouch && !s_began ? s_wantPos - s_pos : Vector2.zero;
            if (s_wantTouch || s_ended) s_pos = s_wantTouch ? s_wantPos : s_pos;
            s_touching = s_wantTouch;
        }

        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }

        /// <summary>
        /// Only button 0, which is the touch, is ever down here; any other button gives false in
        /// this stub, whereas Unity also reports buttons 1 and 2 of a mouse.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_touching; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_began; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_ended; }
        public static Vector3 mousePosition { get { return s_pos; } }

        public static int touchCount { get { return s_touching || s_ended ? 1 : 0; } }
        public static Touch[] touches { get { return touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) }; } }
        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0) throw new System.ArgumentException("Index out of bounds.");
            TouchPhase phase = s_began ? TouchPhase.Began : s_ended ? TouchPhase.Ended : s_delta != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { fingerId = 0, position = s_pos, deltaPosition = s_delta, deltaTime = Time.deltaTime, phase = phase };
        }
    }
}

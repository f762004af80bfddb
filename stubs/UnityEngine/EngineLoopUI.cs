// Stands in for the Resources folder location and Unity's EventSystem pointer delivery (EngineLoop extras for the start and tests).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        // The Resources folder; null means AppContext.BaseDirectory/Resources.
        public static string ResourcesRoot;

        // Set by Click: the pointer stays over the UI until the end of the next frame, where the touch is released.
        static bool s_releaseOverUI;

        // A tap on a UI object: pointer down, a frame with the touch down over the UI (what the game's input scripts see),
        // then pointer up and click, each sent to the nearest handler up the parents; the next frame releases the touch.
        public static void Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) throw new InvalidOperationException("Click: object missing or inactive");
            EventSystem es = EventSystem.current;
            var data = new PointerEventData(es) { position = go.transform.position, pressPosition = go.transform.position };
            EventSystem.s_pointerOverUI = true;
            try
            {
                GameObject down = Execute<IPointerDownHandler>(go, h => h.OnPointerDown(data), true);
                if (down == null && es != null) es.SetSelectedGameObject(null);
                Input.SetTouch(true, data.position);
                Frame(FrameTime);
                Input.SetTouch(false, data.position);
                GameObject press = down ?? Handler<IPointerClickHandler>(go);
                data.pointerPress = press;
                if (press != null) Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data), false);
                if (press != null && press == Handler<IPointerClickHandler>(go)) Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data), false);
            }
            finally { s_releaseOverUI = true; }
        }

        static void EndReleaseOverUI()
        {
            if (!s_releaseOverUI) return;
            s_releaseOverUI = false;
            EventSystem.s_pointerOverUI = false;
        }

        // Frames a drag lasts; fixed steps run between its moves, as under a finger.
        const int DragFrames = 6;

        // A drag across a UI object: begin drag, a move by an equal part of delta in each of DragFrames frames, end drag,
        // sent to the nearest drag handler up the parents.
        public static void Drag(GameObject go, Vector2 delta)
        {
            if (go == null || !go.activeInHierarchy) throw new InvalidOperationException("Drag: object missing or inactive");
            Vector2 start = go.transform.position;
            var data = new PointerEventData(EventSystem.current) { position = start, pressPosition = start };
            EventSystem.s_pointerOverUI = true;
            try
            {
                GameObject target = Handler<IDragHandler>(go) ?? Handler<IBeginDragHandler>(go) ?? Handler<IEndDragHandler>(go);
                if (target == null) return;
                Execute<IBeginDragHandler>(target, h => h.OnBeginDrag(data), false);
                for (int i = 1; i <= DragFrames; i++)
                {
                    data.delta = delta / DragFrames;
                    data.position = start + delta * ((float)i / DragFrames);
                    Execute<IDragHandler>(target, h => h.OnDrag(data), false);
                    Frame(FrameTime);
                }
                data.delta = Vector2.zero;
                Execute<IEndDragHandler>(target, h => h.OnEndDrag(data), false);
            }
            finally { EventSystem.s_pointerOverUI = false; }
        }

        // The nearest object from go up the parents with an active, enabled component handling T.
        static GameObject Handler<T>(GameObject go) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static List<T> Handlers<T>(GameObject go) where T : class
        {
            var list = new List<T>();
            if (!go.activeInHierarchy) return list;
            foreach (Component c in go.GetComponents<Component>())
            {
                Behaviour b = c as Behaviour;
                if (c is T && (b == null || b.enabled)) list.Add(c as T);
            }
            return list;
        }

        static GameObject Execute<T>(GameObject go, Action<T> send, bool hierarchy) where T : class
        {
            GameObject target = hierarchy ? Handler<T>(go) : go;
            if (target == null) return null;
            foreach (T h in Handlers<T>(target))
            {
                try { send(h); }
                catch (Exception e) { Caught(e); }
            }
            return target;
        }
    }
}

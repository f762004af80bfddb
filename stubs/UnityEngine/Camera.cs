// Stand-in for UnityEngine.Camera: an orthographic camera looking down -z; point conversions use its position, size and the screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> s_all = new List<Camera>();

        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        public Camera() { s_all.Add(this); }

        // The first enabled, active camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                s_all.RemoveAll(c => (Object)c == null);
                foreach (Camera c in s_all)
                    if (c.enabled && !c.gameObject.m_isAsset && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // The camera currently rendering; outside rendering Unity sets it itself, nothing here reads it.
        public static void SetupCurrent(Camera cur) { }

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        // Half the view in world units.
        Vector2 HalfView => new Vector2(orthographicSize * aspect, orthographicSize);

        internal Bounds ViewBounds
        {
            get { Vector2 h = HalfView; Vector3 p = transform.position; return new Bounds(new Vector3(p.x, p.y, 0f), new Vector3(h.x * 2f, h.y * 2f, 0f)); }
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            Vector2 h = HalfView;
            return new Vector3((p.x - c.x) / (2f * h.x) + 0.5f, (p.y - c.y) / (2f * h.y) + 0.5f, p.z - c.z);
        }

        Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position;
            Vector2 h = HalfView;
            return new Vector3(c.x + (v.x - 0.5f) * 2f * h.x, c.y + (v.y - 0.5f) * 2f * h.y, c.z + v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) =>
            ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));

        // Nothing is drawn: the screen's stand-in is the start's text view.
        public void Render() { }
    }
}

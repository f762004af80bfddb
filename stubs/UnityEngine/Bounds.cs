// Stand-in for UnityEngine.Bounds: an axis-aligned box (center and size).
namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        public override string ToString() => $"Center: {center}, Extents: {extents}";
    }
}

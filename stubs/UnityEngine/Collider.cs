// Stand-in for UnityEngine.Collider and BoxCollider (3D): held for their enabled flag; 3D physics is not simulated.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider { }
}

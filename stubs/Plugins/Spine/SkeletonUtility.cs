// Stands in for spine-unity's SkeletonUtility: holds the root of the bone GameObjects it spawned.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonUtility : MonoBehaviour
    {
        public Transform boneRoot;
    }
}

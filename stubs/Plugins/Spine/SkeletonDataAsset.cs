// Stands in for spine-unity's SkeletonDataAsset (global namespace, as in the old runtime): names a skeleton; no skeleton data is loaded.
public class SkeletonDataAsset : UnityEngine.Object
{
}

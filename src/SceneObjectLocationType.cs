/// <summary>
/// Where a hazard sits in its row, read from SceneObjectInfo.
/// </summary>
public enum SceneObjectLocationType
{
    TOP,
    MIDDLE,
    BOTTOM,
}

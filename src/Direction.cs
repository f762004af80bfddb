/// <summary>
/// Direction in which hazard rows are laid out or a cannon fires.
/// </summary>
public enum Direction
{
    LEFT,
    RIGHT,
    UP,
    DOWN,
}

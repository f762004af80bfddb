/// <summary>
/// Room parts that Room.Reset puts back to their start state.
/// </summary>
public interface Resettable
{
    void Reset();
}

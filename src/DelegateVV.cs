/// <summary>
/// Delegate with no arguments and no return value (Void, Void).
/// </summary>
public delegate void DelegateVV();

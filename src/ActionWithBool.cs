/// <summary>
/// Callback signature for a method that takes one bool and returns nothing.
/// </summary>
public delegate void ActionWithBool(bool flag);

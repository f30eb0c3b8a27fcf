/// <summary>
/// Callback signature for a method that takes one float and returns nothing.
/// </summary>
public delegate void ActionWithFloat(float val);

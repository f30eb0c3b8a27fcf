/// <summary>
/// Callback taking an int, used for purchase success and for a completed ad video.
/// </summary>
public delegate void OnMoneyPurchased(int money);

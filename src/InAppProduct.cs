/// <summary>
/// Indexes into EigInAppsManager's four products, in the same order.
/// </summary>
public enum InAppProduct {
	REMOVE_ADS,
	MONEY_500,
	MONEY_1500,
	MONEY_5000
}

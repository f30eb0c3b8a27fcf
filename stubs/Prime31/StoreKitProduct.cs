// Stand-in for the Prime31 StoreKit plug-in's product and transaction records.
public class StoreKitProduct
{
	public string productIdentifier;
	public string title;
	public string price;
	public string currencyCode;
}

public class StoreKitTransaction
{
	public string productIdentifier;

	public override string ToString() { return productIdentifier; }
}

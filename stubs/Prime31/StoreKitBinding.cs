// Stand-in for the Prime31 StoreKit plug-in (in-app purchases): a store with the catalog in
// storekit-catalog.csv that answers unpaid; only a test's own call setting `paying` makes a
// purchase go through. Paid non-consumable products are remembered for restoring during this run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class StoreKitBinding
{
	/// <summary>Host side, for tests only: purchases are paid while this is true.</summary>
	public static bool paying;

	internal static List<string> paid = new List<string>();

	public static bool canMakePayments() { return true; }

	public static void requestProductData(string[] productIdentifiers)
	{
		List<StoreKitProduct> products = catalog()
			.Where(f => productIdentifiers.Contains(f[0]))
			.Select(f => new StoreKitProduct { productIdentifier = f[0], title = f[1], price = f[2], currencyCode = f[3] })
			.ToList();
		StoreKitManager.productListReceived(products);
	}

	static IEnumerable<string[]> catalog()
	{
		return File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "storekit-catalog.csv")).Skip(1).Select(line => line.Split(','));
	}

	public static void purchaseProduct(string productIdentifier, int quantity)
	{
		if (!paying)
		{
			StoreKitManager.purchaseFailed("Payment not made");
			return;
		}
		// Only what is owned for good is restored; coins are used up.
		if (!paid.Contains(productIdentifier) && catalog().Any(f => f[0] == productIdentifier && f[4] == "non-consumable"))
		{
			paid.Add(productIdentifier);
		}
		StoreKitManager.purchaseSuccessful(new StoreKitTransaction { productIdentifier = productIdentifier });
	}

	public static void restoreCompletedTransactions()
	{
		foreach (string id in paid)
		{
			StoreKitManager.purchaseSuccessful(new StoreKitTransaction { productIdentifier = id });
		}
		StoreKitManager.restoreTransactionsFinished();
	}
}

// Stand-in for the Prime31 StoreKit plug-in's event hub: the store's answers arrive as these events.
using System;
using System.Collections.Generic;

public static class StoreKitManager
{
	public static event Action<List<StoreKitProduct>> productListReceivedEvent;
	/// <summary>
	/// Nothing here raises this event, purchaseCancelledEvent or restoreTransactionsFailedEvent,
	/// because the class has no method that invokes them, unlike the real store.
	/// </summary>
	public static event Action<string> productListRequestFailedEvent;
	public static event Action<StoreKitTransaction> purchaseSuccessfulEvent;
	public static event Action<string> purchaseCancelledEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action restoreTransactionsFinishedEvent;
	public static event Action<string> restoreTransactionsFailedEvent;

	internal static void productListReceived(List<StoreKitProduct> products) { productListReceivedEvent?.Invoke(products); }
	internal static void purchaseSuccessful(StoreKitTransaction transaction) { purchaseSuccessfulEvent?.Invoke(transaction); }
	internal static void purchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }
	internal static void restoreTransactionsFinished() { restoreTransactionsFinishedEvent?.Invoke(); }

	internal static void reset()
	{
		productListReceivedEvent = null;
		productListRequestFailedEvent = null;
		purchaseSuccessfulEvent = null;
		purchaseCancelledEvent = null;
		purchaseFailedEvent = null;
		restoreTransactionsFinishedEvent = null;
		restoreTransactionsFailedEvent = null;
	}
}

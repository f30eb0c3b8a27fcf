/*
 * Drives in-app purchases through StoreKit. initInApps subscribes to StoreKit events and requests
 * product data. When the list arrives, each product is wrapped in a ProductToBuy with a coin
 * value, and then the ready callback fires. Purchases and restores store caller-supplied callbacks
 * in fields that the StoreKit event handlers invoke later, so only the most recent caller's
 * handlers are used. Price and purchase lookups read the downloaded list, so they belong after the
 * ready callback.
 */
using System;
using UnityEngine;

/// <summary>
/// Manager for in-app purchasing.
/// </summary>
public class EigInAppsManager : MonoBehaviour
{
    /// <summary>
    /// Are all products.
    /// </summary>
    protected string[] productIdentifiers = { "risky_all_ads_remove", "risky_buy_0500", "risky_buy_1500", "risky_buy_5000" };

    protected string productsString = "risky_all_ads_remove,risky_buy_0500,risky_buy_1500,risky_buy_5000";

    /// <summary>
    /// Parallel to productIdentifiers: index i gives the coins for identifier i. For example,
    /// "risky_buy_1500" at index 2 maps to 1500, and the remove-ads product maps to 0.
    /// </summary>
    protected int[] productsValues = new int[]{ 0, 500, 1500, 5000 };

    protected string publicIABillingKey = "YOUR_PUBLIC_BILLING_KEY";
	
    public void initInApps(OnActionDone purchasesReadyToDo)
    {
        this.onPurchasesReadyToDo = purchasesReadyToDo;
		// When the device cannot make payments, nothing is subscribed or requested, so the ready
		// callback never fires.
		if(this.arePurchasesSupported())
		{
			// Each call to initInApps adds this lambda and all the handlers below again, so
			// repeated calls would run them more than once per event.
			StoreKitManager.productListReceivedEvent += (allProducts) =>
			{
				Debug.Log("received total products: " + allProducts.Count);
				_products = allProducts;
                // Both lists are rebuilt on every response, so they follow the order StoreKit
                // returns, not the order of productIdentifiers.
                this.downloadedProducts = new System.Collections.Generic.List<ProductToBuy>();
                this.downloadedProductValues = new System.Collections.Generic.List<int>();

				foreach (var prod in _products)
				{
					Debug.Log("Downlaoded product: "+prod.productIdentifier+" " + prod.price);
					// An identifier missing from productIdentifiers gets the default value of 500.
					int value = this.getValueFor(prod.productIdentifier);
					this.downloadedProducts.Add(new ProductToBuy(prod.title, prod.productIdentifier,prod.price,prod.currencyCode,value));
					this.downloadedProductValues.Add(value);
				}
	
				// Runs only after both lists are filled, so the callback can already read prices.
				this.onPurchasesReadyToDo();
			};
			
			StoreKitManager.purchaseSuccessfulEvent += purchaseSuccessful;
			StoreKitManager.purchaseCancelledEvent += purchaseCancelled;
			StoreKitManager.purchaseFailedEvent += purchaseFailed;
			StoreKitManager.productListRequestFailedEvent += productListRequestFailed;
			StoreKitManager.restoreTransactionsFinishedEvent += restoreDone;
			StoreKitManager.restoreTransactionsFailedEvent += restoreFailure;
			
			
			Debug.Log("Requesting products...");

			StoreKitBinding.requestProductData(this.getProductsIdentifiers());
		}
    }

    protected void restoreDone()
    {
        Debug.Log("Restoring done!");
			
        this.onRestoreSuccess();
    }
    
    protected void restoreFailure(string error)
    {
        Debug.Log("Restoring failure! "+error);
			
        this.onRestoreFailure();
    }

    /// <summary>
    /// Also replaces the purchase handlers, so any purchaseSuccessful or purchaseFailed event
    /// raised during the restore goes to purchSuc or purchFail.
    /// </summary>
    public void restoreTransactions(OnActionDone successR,OnMoneyPurchased purchSuc, OnActionDone purchFail, OnActionDone failureR)
    {
        this.moneyPurchaseSuccessHandler = purchSuc;
        this.purchaseFailureHandler = purchFail;

        Debug.Log("Restoring transactions!");
		this.onRestoreSuccess = successR;
        this.onRestoreFailure = failureR;
        
		StoreKitBinding.restoreCompletedTransactions();
    }
    
    /// <summary>
    /// Uses a linear match on position. For example, "risky_buy_5000" is found at index 3 and
    /// returns 5000, while an unknown id returns 500.
    /// </summary>
    protected int getValueFor(string id)
    {
        int def = 500;
        string[] ids = this.getProductsIdentifiers();
        for(int i=0;i<ids.Length;i++)
        {
            if(ids[i] == id)
            {
                return this.productsValues[i];
            }
        }
        
        return def;
    }
    
    /// <summary>
    /// Needs downloadedProducts, so it must be called after the product list arrives. The result
    /// looks like price, a space, then currency code.
    /// </summary>
    public string getProductPriceText(InAppProduct product)
    {
        int ind = this.getIndexForProduct(product);
        return this.downloadedProducts[ind].price+" "+this.downloadedProducts[ind].currency;
    }

    /// <summary>
    /// The enum's numeric value indexes productIdentifiers, so the InAppProduct order must match
    /// that array. If no downloaded product has the identifier, it returns 0, which falls back to
    /// the first downloaded product.
    /// </summary>
    protected int getIndexForProduct(InAppProduct product)
    {
        string[] identifiers = this.getProductsIdentifiers();
        string identifier = identifiers[(int)product];
        
        for(int i=0;i<this.downloadedProducts.Count;i++)
        {
            if(this.downloadedProducts[i].identifier == identifier)
            {
                Debug.Log("Found index: "+i+" product: "+this.downloadedProducts[i].identifier);

                return i;
            }
        }
        
        return 0;
    }
    
	/// <summary>
	/// Purchases the product.
	/// </summary>
	/// <param name='product'>
    /// Product to purchase.
	/// </param>
	public void purchaseProduct(InAppProduct product,OnMoneyPurchased moneySuccess, OnActionDone onPurcheaseFailed)
	{
        int ind = this.getIndexForProduct(product);
        
        this.purchaseProductById(ind,moneySuccess,onPurcheaseFailed);
	}
    
	/// <summary>
	/// index refers to downloadedProducts, not productIdentifiers. Setting the handlers here
	/// overwrites those from any earlier purchase or restore, and the quantity is always 1.
	/// </summary>
	protected void purchaseProductById(int index,OnMoneyPurchased moneySuccess, OnActionDone onPurcheaseFailed)
	{
        Debug.Log("Purchasing by id: "+index);
        
        this.moneyPurchaseSuccessHandler = moneySuccess;
        this.purchaseFailureHandler = onPurcheaseFailed;

        StoreKitBinding.purchaseProduct(this.downloadedProducts[index].identifier, 1);
	}
	
	/// <summary>
	/// No callback is raised here, so onPurchasesReadyToDo is never called when the request fails.
	/// </summary>
	private void productListRequestFailed(string error)
	{
		Debug.Log("productListRequestFailed: " + error);
	}
	
	// product purchasing
	private void purchaseFailed(string error)
	{
		Debug.Log("purchase failed with error: " + error);
        // Invoked without a null check, so purchaseProduct or restoreTransactions must have set
        // the handler first.
        this.purchaseFailureHandler();
	}
	
	private void purchaseCancelled(string error)
	{
		Debug.Log("purchase cancelled with error: " + error);
        // A cancellation is reported to the caller exactly like a failure.
        this.purchaseFailureHandler();
	}
	
	
	private void purchaseSuccessful(StoreKitTransaction transaction)
	{
		Debug.Log("purchased product: " + transaction);

        // Coins come from the transaction's identifier, so the remove-ads product credits 0.
        this.moneyPurchaseSuccessHandler(this.getValueFor(transaction.productIdentifier));
	}
    
	private System.Collections.Generic.List<StoreKitProduct> _products;
    public System.Collections.Generic.List<ProductToBuy> downloadedProducts;
    
	protected System.Collections.Generic.List<int> downloadedProductValues;
	
	protected OnMoneyPurchased moneyPurchaseSuccessHandler = null;
	protected OnActionDone purchaseFailureHandler = null;
	
    /// <summary>
    /// Is billing supported on current device?
    /// </summary>
	protected bool billingSupported=false;
    
    /// <summary>
    /// Is free version. Should be set as true, if there are no products available. 
    /// </summary>
    protected bool isFreeVersion=false;

    private OnActionDone onRestoreSuccess;
    private OnActionDone onRestoreFailure;
    
	protected string lastPurchasedProduct=null;
	
	//Action, that will be called, when the product list has been received.
    private OnActionDone onPurchasesReadyToDo;
	
    /// <summary>
    /// Array of product id stuff.
    /// </summary>
    protected string[] getProductsIdentifiers()
    {
        return this.productIdentifiers;
    }
    
    
    public bool arePurchasesSupported()
    {
        return StoreKitBinding.canMakePayments();
    }
    
    public bool arePurchasesReady()
    {
        // True only after a non-empty product list has arrived; an empty response leaves it false.
        return this._products != null && this._products.Count > 0;
    }
}

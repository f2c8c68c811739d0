// Stand-in for the Belmelor store kit, the billing service. It answers unpaid: nothing is ever bought
// here, and OnItemPurchased is raised only by a test's own call to CompletePurchase.
using System;
using UnityEngine;

public class BelmelorStoreKit
{
	public static BelmelorStoreKit Instance = new BelmelorStoreKit();

	public event EventHandler OnItemPurchased;

	public void PurchaseItem(string sku)
	{
		Debug.Log("The store is not reachable: " + sku + " was not bought");
	}

	public void CompletePurchase(string sku)
	{
		OnItemPurchased?.Invoke(sku, EventArgs.Empty);
	}
}

/*
 * Hides its game object once the full game is owned. It hides at Start if GameMaker already
 * reports FullGame; otherwise it waits for a store purchase event whose sender string is
 * "fullgame", and it unsubscribes when destroyed.
 */
using UnityEngine;

public class IAPToggle : MonoBehaviour {
	void Start()
	{
		if ( GameMaker.Instance != null && GameMaker.Instance.FullGame )
		{
			gameObject.SetActive(false);
		} else if ( BelmelorStoreKit.Instance != null ) {
			BelmelorStoreKit.Instance.OnItemPurchased += BelmelorStoreKit_Instance_OnItemPurchased;
		}
	}

	void OnDestroy()
	{
		if ( BelmelorStoreKit.Instance != null )
		{
			BelmelorStoreKit.Instance.OnItemPurchased -= BelmelorStoreKit_Instance_OnItemPurchased;
		}
	}

	void BelmelorStoreKit_Instance_OnItemPurchased (object sender, System.EventArgs e)
	{
		if ( sender.ToString() == "fullgame") {
			gameObject.SetActive(false);
		}
	}
}

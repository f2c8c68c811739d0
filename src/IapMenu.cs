using UnityEngine;

public class IapMenu : GameUIState
{
	public void BuyFullGame()
	{
		BelmelorStoreKit.Instance.PurchaseItem("fullgame");
	}
}

/*
 * Holds empty button handlers for coin and key purchases.
 */
using UnityEngine;

public class TestShop : MonoBehaviour {

	public TestShop()
	{
	}

	public void ClickBtnPurchaseCoin()
	{
		
	}

	public void ClickBtnPurchaseKey()
	{
		
	}
}

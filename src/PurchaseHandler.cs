using UnityEngine;
using Prime31;

public class PurchaseHandler : MonoBehaviour
{
	PurchaseUI purchaseUI;
	CharacterManager charManager;
	bool debugMode = true;
	string pricePrefix = "price_";
	
	void Start()
	{
		// Needs a root object at "/_Game" with a CharacterManager, or Start throws.
		charManager = GameObject.Find("/_Game").GetComponent<CharacterManager>();
        Init();
	}
	
	public void SetUI(GameObject uiObject)
	{
		purchaseUI = uiObject.GetComponent<PurchaseUI>();
	}

    private void Init()
    {
		//base 64 encoded public key for android iap
		string key = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

        //init IAP
        IAP.init(key);

        //get the list of non-consumable products, register their ids, and get their prices from the store
        string[] storeIds = charManager.StoreIDs();
        // Every store id is registered as a non-consumable product.
        string[] nonConsumableProducts = storeIds;
        IAP.requestProductData(nonConsumableProducts, storeIds, productList =>
        {
            Debug.Log("Product list received");
            foreach (IAPProduct product in productList)
            {
                // Prices are cached in PlayerPrefs under keys such as "price_rarebitbox", so they
                // can be read later without the store.
                PlayerPrefs.SetString(pricePrefix + product.productId, product.price);
                Debug.Log("Writing price for " + product.productId + " as " + product.price);
            }
            
            Utils.logObject(productList);

            //this call fetches all purchased items ever...may want to avoid this somehow since it might not be a particulary quick call
            //but for now we use it to figure out ownership. It also may allow for restores
            foreach (GooglePurchase purchase in IAP.androidPurchasedItems)
            {
                // Only items in the Purchased state are granted ownership. Every other state is
                // skipped.
                if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
                {
                    CharacterManager.SetOwned(purchase.productId);
                    SaveNonConsumablePurchase(purchase.productId);
                }
            }
        });
    }

	public void RestorePurchases()
	{
		// The callback runs once for each restored product id.
		IAP.restoreCompletedTransactions(productId =>
		{
            CharacterManager.SetPurchased(productId);
			SaveNonConsumablePurchase(productId);
			Debug.Log("restored purchased product: " + productId);
		});

        // This runs once, right after the restore request is issued, outside the callback.
        charManager.UpdateAllOwnership();
	}

    private void SaveNonConsumablePurchase(string productID)
    {
        // debugMode starts as true, so every save is logged.
        if (debugMode)
        {
            Debug.Log("Saving Non-Consumable Purchase " + productID);
        }

		// Ownership is stored as an int of 1 under keys such as "productID_epicbitbox_owned".
		PlayerPrefs.SetInt("productID_" + productID + "_owned", 1);
    }

    public void BuyConsumable(string productId)
    {
		// The result is only logged, and nothing is granted in this handler.
		IAP.purchaseConsumableProduct(productId, (didSucceed,error) =>
		{
            Debug.Log("purchasing product " + productId + " result: " + didSucceed);
		});
    }

    public void BuyNonConsumable(string productId)
    {
		IAP.purchaseNonconsumableProduct(productId, (didSucceed,error) =>
		{
            Debug.Log("purchasing product " + productId + " result: " + didSucceed);
			
            if (didSucceed)
            {
                SaveNonConsumablePurchase(productId);
                CharacterManager.SetPurchased(productId);
            }
            // The purchase lock is released on both success and failure.
            charManager.ReleasePurchaseLock(didSucceed);
		});
    }
}

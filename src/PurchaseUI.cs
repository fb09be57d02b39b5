/*
 * Button handlers that pass fixed consumable product ids to the PurchaseHandler on the /IAP
 * object. On first Start, Init finds that handler and registers this object as its UI. The null
 * check stops a repeat lookup.
 */
using UnityEngine;

public class PurchaseUI : MonoBehaviour
{
	private PurchaseHandler purchaseHandler;

	void Start()
	{
		Init();
	}
	
	void Init()
	{	
		if (purchaseHandler != null)
		{
			return;
		}
		
		purchaseHandler = GameObject.Find("/IAP").GetComponent<PurchaseHandler>();
		purchaseHandler.SetUI(gameObject);
	}

	public void PurchaseRareBitBox()
	{
		purchaseHandler.BuyConsumable("rarebitbox");
	}

	public void PurchaseRareBitBoxPack()
	{
		purchaseHandler.BuyConsumable("rarebitboxpack");
	}

	public void PurchaseEpicBitBox()
	{
		purchaseHandler.BuyConsumable("epicbitbox");	
	}

	public void PurchaseEpicBitBoxPack()
	{
		purchaseHandler.BuyConsumable("epicbitboxpack");	
	}

	public void PurchaseCommonBitBoxPack()
	{
		purchaseHandler.BuyConsumable("commonbitboxpack");
	}
}

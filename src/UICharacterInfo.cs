using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The info panel of the character at the centre of character selection.
/// </summary>
public class UICharacterInfo : MonoBehaviour
{
    public Text nameLabel;
    public Text rarityLabel;
    public Text priceLabel;
    public GameObject[] stars;

    /// <summary>
    /// The price is shown only for a character not owned: the store's price that PurchaseHandler
    /// saved for storeID, else the price given.
    /// </summary>
    public void SetCharacterInfo(string name, bool owned, string storeID, string rarity, float price, int stars)
    {
        nameLabel.text = Localisation.GetLocalisedString(name.ToUpper());
        rarityLabel.text = Localisation.GetLocalisedString(rarity.ToUpper());

        for (int i = 0; i < this.stars.Length; i++)
        {
            this.stars[i].SetActive(i < stars);
        }

        priceLabel.gameObject.SetActive(!owned);
        priceLabel.text = PlayerPrefs.GetString("price_" + storeID, price.ToString("0.00"));
    }
}

using UnityEngine;
using UnityEngine.UI;
using UniRx;
using PlayerDataModels;
using UnityEngine.Serialization;

public class StorePanelItem : MonoBehaviour
{
	public string buyString = "Buy";
	public string purchasedString = "Purchased";
    /// <summary>
    /// Adds thousands separators, e.g. 12500 becomes "12,500".
    /// </summary>
    public string coinAmountFormatString = "{0:#,0}";

	public Text nameText;
	public Text priceText;
	public Image icon;

    // The panel was formerly using a hard coded reference to the "iconParent", but 
    // then didn't use it to do anything, but instead only changes the text to the 
    // price. We're going to keep the gameObject reference and treat the price as 
    // if it's part of the icon.
    [FormerlySerializedAs("iconParent")]
    public GameObject coinIconParent;

	public Button buyButton;

    private Sprite mDefaultSprite;
    
    UniRx.CompositeDisposable mSubscriptions = new UniRx.CompositeDisposable();

	/// <summary>
	/// Reactive, so subscribers are told whenever the listing is replaced.
	/// </summary>
	public StoreListing listing
	{
		get { return mListing.Value; }
		set { mListing.Value = value; }
	}

    ReactiveProperty<StoreListing> mListing = new ReactiveProperty<StoreListing>();

	// Use this for initialization
	void Start ()
    {
	}
    
	void SetItem(StoreListing item)
    {
		var model = SingletonDataObject<GameDataManager>.Active.titleData.FindItem(item.ItemId);

		// Handled client-side. Base the display off the bundle, not sim info.
		string nameString = null;

        // Flag for the "Coin Icon".
        bool isCoinItem = false;

		// When no model is found, the name stays empty and the coin icon is hidden.
		if(model != null)
        {
			// Only a bundle holding exactly one coin entry is named here, by its formatted amount.
			// Any other bundle leaves the name empty.
			if (model.Bundle != null && model.Bundle.Count > 0)
				{
					// Bundles can be sent to the client. We know how to interpret a single [coin] bundle.
					var isSingleCoinBundle = model.Bundle.Count == 1 && model.Bundle[0].Currency == GameGlobals.currencyKey;

					if (isSingleCoinBundle)
					{
						int amount = model.Bundle[0].Amount;
						string amountString = string.Format(coinAmountFormatString, amount);

						// A purchaseable <coin> item.
						nameString = amountString;

                        isCoinItem = true;
                    }

				}
				else
				{
					// An unpurchaseable item. 
					nameString = item.DisplayName;
                    isCoinItem = false;
                }
		}
        
        if(nameString == null)
        {
            nameString = "";
        }

        nameText.text = nameString; 
        coinIconParent.SetActive(isCoinItem);
    }

    void OnDestroy()
    {
        // Subscriptions are disposed with the object so they do not keep firing after it is
        // destroyed.
        mSubscriptions.Clear();
    }

	void BuyButtonPressed()
	{
	}
}

/*
 * Fills an achievement popup's two title labels, coin count and icons, either from the achievement
 * manager or, for the name "_Reward", from the TV panel's pending reward. It keeps one large badge
 * sprite loaded at a time and reports animation events to parent objects.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AchievementPanel : MonoBehaviour
{
	public TextMeshProUGUI titleLabel1;
	public TextMeshProUGUI titleLabel2;
	public Image iconImage;
	public Text coinsLabel;
	public Image coinAfterTextLabel;
	public Sprite defaultIcon;
	public Sprite dynamiteSprite;
	public Sprite treasureChestSprite;
	public Sprite coinSprite;

	/// <summary>
	/// Together with mLastSprite, records the one badge this panel holds from Resources, so a
	/// repeat request reuses it and a new request unloads it first.
	/// </summary>
	private string			mLastAchievement	= "";
	private Sprite			mLastSprite			= null;

	//-------------------------------------------------------------------------------

	public Sprite LoadBadge (string name)
	{
		if (mLastSprite != null)
		{
			// If we're asking for the same badge as last time, just return the same sprite
			if (name == mLastAchievement)
				return mLastSprite;

			// Unloading before the next load keeps at most one large badge held by this panel.
			Resources.UnloadAsset(mLastSprite);
			mLastSprite = null;
		}

		Sprite sprite = Resources.Load<Sprite>("Badges/Large/" + name);
		// A missing badge is cached as null, and the reuse check needs a non-null sprite, so a
		// missing badge is looked up again on every call.
		mLastSprite = sprite;
		mLastAchievement = name;
		return sprite;
	}

    //-------------------------------------------------------------------------------

    public void SetAchievement(string name)
	{
		if (name == "_Reward")
        {
			titleLabel1.text = "RewardText".l("Offers");
			titleLabel2.text = "RewardText".l("Offers");
			coinsLabel.text = TVPanel.reward.ToString();
            // Coin rewards show a treasure chest with a coin after the count; any other reward
            // type shows dynamite in both places.
            if (TVPanel.type == RewardConstants.RewardType.Coins)
            {
				iconImage.sprite = treasureChestSprite;
				coinAfterTextLabel.sprite = coinSprite;
			}
			else
            {
				iconImage.sprite = dynamiteSprite;
				coinAfterTextLabel.sprite = dynamiteSprite;
			}
			
			// Returning here skips badge loading, leaving the badge cache unchanged.
			return;
        }

		string title;
		string familyName;
		AchievementManager.GetTitle(name, out familyName, out title);

		titleLabel1.text = title;
		titleLabel2.text = title;
		coinsLabel.text = AchievementManager.GiveCoins(name).ToString();
		coinAfterTextLabel.sprite = coinSprite;

		// First try to load the achievement's large badge (found under "Badges/Large/"
		// followed by the achievement name).
		Sprite icon = LoadBadge(name);

		// If the large badge was not found, use the generic default icon.
		if (icon == null)
			icon = defaultIcon;

		iconImage.sprite = icon;
	}

	//-------------------------------------------------------------------------------

	void DelegateMessageUpwards (string message)
	{
		// DontRequireReceiver means no error is raised when no parent handles the message.
		gameObject.SendMessageUpwards(message, SendMessageOptions.DontRequireReceiver);
	}

	//-------------------------------------------------------------------------------

	void OnShowAnimationFinished ()
	{
		gameObject.SendMessageUpwards("OnAchievementPanelShown", SendMessageOptions.DontRequireReceiver);
	}

	//------------------------------------------

	void OnHideAnimationFinished ()
	{
		gameObject.SendMessageUpwards("OnAchievementPanelHidden", SendMessageOptions.DontRequireReceiver);
	}

}

/*
 * Fills one row of the achievement list with title, description, badge and reward progress, and
 * sizes it to the screen. When selected with key input, the row scrolls the owning AchievementUI's
 * scrollbar toward the screen midline, then records itself in the three shared rememberers.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementUIElement : MonoBehaviour {
	public	Text						textLabel;
	public	Text						coinsLabel;
	public	Image						coinFill;
	public	Text						progress;
	public	Image						Badge;
	public	TMPro.TextMeshProUGUI		title1;
	public	TMPro.TextMeshProUGUI		title2;

	public	AchievementUI		achUI;
	
	private LayoutElement		mLayoutElement;

	public	RectTransform				panelTop;

	public	SelectionRememberer			remembererBottom;
	public	SelectionRememberer			remembererTop;
	public	SelectionRememberer			remembererTop2;

	private bool widescreen;
	public void Awake()
	{
		mLayoutElement = GetComponent<LayoutElement>();
		// Checked once here, so a later change of screen shape does not alter the font sizes
		// below.
		widescreen = (Screen.width > Screen.height);
	}
	
	public void setTitleAndText(string title, string text){
		textLabel.text = text;
		title1.SetText (title);
		title2.SetText (title);
		if (widescreen) {
			textLabel.fontSize = 35;
			title1.fontSize = 40;
			title2.fontSize = 40;
		}
	}
	
	/// <summary>
	/// The percent gives a fill of percent/100, e.g. 45 gives 0.45 and "45 %". At 100 or more it is
	/// held at 0.99 and "99 %", and 0 shows a full bar with no text.
	/// </summary>
	public void setCoins(int coins, long percent){
		if (coinsLabel != null) {
			coinsLabel.text = string.Empty + coins;
		}
		if (coinFill != null) {
			coinFill.fillAmount = percent / 100f;
			progress.text = string.Empty + percent + " %";
			if (percent >= 100) {
				coinFill.fillAmount = 0.99f;
				progress.text = "99 %";
			}
			if (percent == 0) {
				coinFill.fillAmount = 1;
				progress.text = string.Empty;
			}
		}
	}
	
	public void setHeight(){
		if (mLayoutElement != null) {
			// A tenth of the screen height, e.g. 108 on a 1080 pixel screen.
			mLayoutElement.minHeight = Screen.height / 10f;
		}
	}
	
	public void setBadge(Sprite badge){
		Badge.sprite = badge;
	}

	public void OnSelect(){
		if (GamePlatform.HasKeyInput) {
			RectTransform rect = GetComponent<RectTransform>();
			Button btn = this.gameObject.GetComponent<Button>();
			// Arriving from the row above lowers the scrollbar value by one row's share; arriving
			// from below raises it.
			if (btn != null && remembererTop.lastSelected) {
				if (btn.navigation.selectOnUp.gameObject == remembererTop.lastSelected.gameObject) {
					achUI.scrollBar.value -= 1f / achUI.numElements;
				}
				if (btn.navigation.selectOnDown.gameObject == remembererTop.lastSelected.gameObject) {
					achUI.scrollBar.value += 1f / achUI.numElements;
				}
			}
            
            // Then nudges the value in steps of 1/(numElements*20), e.g. 1/400 for 20 rows, until
            // the row's screen y crosses half the screen height or the value nears its end.
            while (RectTransformUtility.WorldToScreenPoint(achUI.UICam, rect.position).y >= Screen.height / 2 && achUI.scrollBar.value < 0.999f) {
				achUI.scrollBar.value += 1f / (achUI.numElements * 20);
			}
			while (RectTransformUtility.WorldToScreenPoint(achUI.UICam, rect.position).y <= Screen.height / 2 && achUI.scrollBar.value > 0.001f) {
				achUI.scrollBar.value -= 1f / (achUI.numElements * 20);
			}
			
			remembererBottom.lastSelected = btn;
			remembererTop.lastSelected = btn;
			remembererTop2.lastSelected = btn;

			remembererTop.OnSelect();
			remembererBottom.OnSelect();
			remembererTop2.OnSelect();
		}
	}
}

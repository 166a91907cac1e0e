/*
 * Paged grid for choosing and unlocking items. Awake clones the first slot into itemsPerPage
 * slots, and Start wires UniRx streams so the current page and the item array drive each slot, the
 * arrow buttons and the page indicator. Slot i shows item page*itemsPerPage+i and is hidden when
 * that index is past the end. The selected item sets the price text, and the price panel shows
 * only while that item is still locked. Start relies on Awake having filled mGridItems.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System;
using UniRx;

public class UnlockPanel : MonoBehaviour {

	private UnlockPanelItem[] mGridItems;

	public RectTransform grid;
	public UnlockPanelItem firstItem;
	public PricePanel pricePanel;

	public Button buttonLeft;
	public Button buttonRight;

	public string selectItemAudioId;

	public MultiPageIndicator multiPageIndicator;

	private ReactiveProperty<int> mCurPage = new ReactiveProperty<int> (0);
	private ReactiveProperty<IUnlockable[]> mItems = new ReactiveProperty<IUnlockable[]> (new IUnlockable[0]);
	[SerializeField]
	private ReactiveProperty<IUnlockable> m_SelectedItem = new ReactiveProperty<IUnlockable>();

	[FormerlySerializedAs("numberOfItems")]
	public int itemsPerPage = 4;

	void Awake() 
	{
		mGridItems = new UnlockPanelItem[itemsPerPage];

		// Copy first item as many times as possible
		mGridItems [0] = firstItem;
		firstItem.gameObject.SetActive (false);

		pricePanel.gameObject.SetActive (false);

		// The clones come from the template after it was deactivated, so they start inactive until
		// an item arrives for them.
		for (int i = 1; i < itemsPerPage; i++) {
			UnlockPanelItem item = Instantiate<UnlockPanelItem> (mGridItems [0]);
			item.transform.SetParent (grid, false);
			mGridItems [i] = item;
		}
	}

	// Use this for initialization
	void Start () {

		if (buttonLeft != null) {
			buttonLeft.onClick.AddListener (LeftBtnClick);
		}

		if (buttonRight != null) {
			buttonRight.onClick.AddListener (RightBtnClick);
		}
		
		if (pricePanel != null) {
			pricePanel.onClick.AddListener(UnlockBtnClick);
			pricePanel.gameObject.SetActive (false);
		}

		for (int i = 0; i < mGridItems.Length; ++i) {
			UnlockPanelItem gridItem = mGridItems[i];
			GetItem(GetItemIndex(i))
				.Subscribe(item => {
					// Enable item gameobject only if item is set
					gridItem.gameObject.SetActive(item != null);
					gridItem.item.Value = item;
				})
				.AddTo(this);	
		}

		var numPages = mItems.Select (items => NumberOfPages (items.Length));

		numPages.Subscribe (n => {
			// The arrows are hidden when everything fits on one page, including when there are no
			// items and so zero pages.
			bool disableBtns = n <= 1;
			buttonLeft.gameObject.SetActive(!disableBtns);
			buttonRight.gameObject.SetActive(!disableBtns);
			if ( multiPageIndicator != null ) multiPageIndicator.Init(n);
		}).AddTo(this);

		// The right arrow is usable only while a later page exists. With 3 pages, page 1 gives 2 <
		// 3, which is true; page 2 gives 3 < 3, which is false.
		mCurPage.CombineLatest(numPages, (curPage, curNumPages) => curPage+1 < curNumPages)
			.Subscribe(active => buttonRight.interactable = active)
			.AddTo(this);

		mCurPage.Select(curPage => curPage>0)
			.Subscribe(active => buttonLeft.interactable = active)
			.AddTo(this);

		m_SelectedItem.Subscribe(item => {
			if(item != null)
				pricePanel.text = item.price.ToString();
		}).AddTo(this);

		// Switch drops the previous item's unlock stream so only the current selection can toggle
		// the panel; with no item selected the panel stays hidden.
		m_SelectedItem.Select(item => {
			return item!=null?item.OnceUnlocked():Observable.Return(true);
		}).Switch().Subscribe(unlocked => {
			pricePanel.gameObject.SetActive(!unlocked);
		}).AddTo(this);

		mCurPage.Where (_ => multiPageIndicator != null).Subscribe (newPage => {
			multiPageIndicator.indicatedPage.Value = newPage;
		}).AddTo (this);
	}

	/// <summary>
	/// Falls back to the first item when no key matches. With an empty list, the selection is left
	/// unchanged.
	/// </summary>
	public void SelectItemOrFirst(string key)
	{
		var items = mItems.Value;
		for (int i = 0; i < items.Length; ++i) {
			if(items[i].key==key) {
				m_SelectedItem.Value = items[i];
				return;
			}
		}
		if(items.Length>0) {
			m_SelectedItem.Value = items[0];
		}
	}

	void OnEnable()
	{
		// Re-emits the current selection so the price text and panel visibility refresh each time
		// the panel is enabled.
		m_SelectedItem.SetValueAndForceNotify (m_SelectedItem.Value);
	}

	IObservable<int> GetItemIndex(int index) 
	{
		// With itemsPerPage 4, page 2 and slot 1, the index is 2*4+1 = 9.
		return mCurPage.Select (pageIdx => pageIdx * itemsPerPage + index);
	}

	IObservable<IUnlockable> GetItem (IObservable<int> indexObservable) {
		return Observable.CombineLatest (mItems, indexObservable, (items, index) => {
			if(index >= 0 && index < items.Length) {
				return items[index];
			} else {
				return null;
			}
		});
	}

	/// <summary>
	/// Rounds up: 9 items at 4 per page give 2 full pages plus 1, so 3.
	/// </summary>
	int NumberOfPages (int itemsLength) 
	{
		int ret = itemsLength / itemsPerPage;
		if ((itemsLength % itemsPerPage) > 0) {
			++ret;
		}
		return ret;
	}

	/// <summary>
	/// Keeps the page within 0..numPages-1. With no items numPages is 0, which first gives -1 and
	/// is then raised to 0.
	/// </summary>
	int ClampPage (int page, int itemsLength) 
	{
		int numPages = NumberOfPages (itemsLength);
		if (page >= numPages) {
			page = numPages - 1;
		}
		if (page < 0) {
			page = 0;
		}
		return page;
	}

	void LeftBtnClick () 
	{
		mCurPage.Value = ClampPage (mCurPage.Value - 1, mItems.Value.Length);
	}

	void RightBtnClick () 
	{
		mCurPage.Value = ClampPage (mCurPage.Value + 1, mItems.Value.Length);
	}

	void UnlockBtnClick()
	{
		Unlockable.Unlock (m_SelectedItem.Value);
	}

	public IUnlockable[] Items {
		get {
			return mItems.Value;
		}
		set {
			// Null becomes an empty array, so the streams that read Length never see null.
			if (value != null) {
				mItems.Value = value;
			} else {
				mItems.Value = new IUnlockable[0];
			}
		}
	}

	public IUnlockable SelectedItem {
		get {
			return m_SelectedItem.Value;
		}
		set {
			m_SelectedItem.Value = value;
		}
	}

	public IObservable<IUnlockable> SelectedItemAsObservable {
		get {
			return m_SelectedItem;
		}
	}
}

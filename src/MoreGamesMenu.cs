/*
 * Shows a menu that pages through game promos read from GameVars. The promos list is rebuilt only
 * while the menu is hidden. Selecting a promo drives a reactive chain that loads its image and
 * caption. Viewed promos are recorded in PlayerPrefs, and that drives the unseen-count badge.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class MoreGamesMenu : MonoBehaviour
{
	/// <summary>
	/// One promo entry. Its image can come from streaming assets, the local cache or the remote
	/// URL.
	/// </summary>
	public class GamePromo
	{
		public	string	id;
		public	string	name;
		public	string	imageUrl;
		public	string	imageAssetUrl;
		public	string	targetUrl;

		public string cachePath
		{ get { return Path.Combine(Application.temporaryCachePath, imageAssetUrl.Replace("/", "_")); } }

		/// <summary>
		/// Returns null unless obj is a Hashtable that holds all five keys.
		/// </summary>
		public static GamePromo FromObject(object obj)
		{
			Hashtable	hashtable = obj as Hashtable;
			if (hashtable == null || !hashtable.HasAllKeys("id", "name", "imageUrl", "imageAssetUrl", "targetUrl"))
				return null;

			GamePromo	oRet = new GamePromo();

			oRet.id = hashtable.GetString("id", string.Empty);
			oRet.name = hashtable.GetString("name", string.Empty);
			oRet.imageUrl = hashtable.GetString("imageUrl", string.Empty);
			oRet.imageAssetUrl = hashtable.GetString("imageAssetUrl", string.Empty);
			oRet.targetUrl = hashtable.GetString("targetUrl", string.Empty);

			return oRet;
		}

		public IObservable<Texture2D> LoadAssetImage()
		{
			if (string.IsNullOrEmpty(imageAssetUrl)) return Observable.Empty<Texture2D>();

			string url = Application.streamingAssetsPath + "/" + imageAssetUrl;
			url = Utils.PathToFileUrl(url);

			// CatchIgnore turns a load failure into an empty completion, so LoadImage falls
			// through to the next source.
			return ObservableWWW.GetWWW(url)
				.Select(www => www.texture)
				.Do(texture => { })
				.CatchIgnore();
		}

		public IObservable<Texture2D> LoadCachedImage()
		{
			if (string.IsNullOrEmpty(imageAssetUrl)) return Observable.Empty<Texture2D>();
			string url = Utils.PathToFileUrl(cachePath);
			Debug.Log(url);

			return ObservableWWW.GetWWW(url)
				.Select(www => www.texture)
				.Do(texture => { })
				.CatchIgnore();
		}

		/// <summary>
		/// A downloaded texture's raw bytes are written to cachePath so later loads can use them; a
		/// write failure is only logged.
		/// </summary>
		public IObservable<Texture2D> LoadRemoteImage()
		{
			if (string.IsNullOrEmpty(imageUrl)) return Observable.Empty<Texture2D>();

			return ObservableWWW.GetWWW(imageUrl)
				.Do(www =>
				{
					if (www.texture != null)
					{
						try {
							File.WriteAllBytes(cachePath, www.bytes);
						}
						catch(Exception e) {
							Debug.Log("[MoreGamesMenu] Failed to write cached image: " + e.Message);
						}
					}
				})
				.Select(www => www.texture)
				.CatchIgnore();
		}

		public IObservable<Texture2D> LoadImage()
		{
			// Emits null first so the display clears at once. It then takes the first texture from
			// the asset, cache and remote sources in that order. The trailing null gives First an
			// element when every source comes back empty.
			return Observable.Concat(
				Observable.Return((Texture2D)null),
				Observable.First(
					LoadAssetImage().Concat(LoadCachedImage()).Concat(LoadRemoteImage())
					.Concat(Observable.Return((Texture2D)null)))
				);
		}
	}

	bool	mVisible = false;
	List<GamePromo>	mGames = new List<GamePromo>();
	int		mCurrentGame = 0;

	public CanvasGroup	MoreGamesMenuGroup;

	public Image Display;
	public Button NotificationButton;
	public Text Caption;
	public Text News;

	public static readonly string	ksViewedKeyPrefix = "mgk_";

	public ReactiveProperty<GamePromo> SelectedGame { get; private set; }

	void Awake()
	{
		this.SelectedGame = new ReactiveProperty<GamePromo>(null);
	
		// Switch drops the image stream of the previously selected game, so a slow load cannot
		// overwrite a newer selection.
		this.SelectedGame
			.Select(game => game != null ? game.LoadImage() : Observable.Return((Texture2D)null))
			.Switch()
			.Subscribe(texture =>
			{
				if (Display != null) {
					if (texture != null) {
						// The pivot sits at the bottom-left. The aspect ratio is width over
						// height, so a 512x256 texture gives 2.
						Display.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f));
						Display.color = Color.white;
						var aspectRatio = Display.GetComponent<AspectRatioFitter>();
						if (aspectRatio != null)
							aspectRatio.aspectRatio = (float)texture.width / texture.height;
					}
					else {
						Display.sprite = null;
						Display.color = Color.black;
					}
				}	
			})
			.AddTo(this);

		this.SelectedGame
			.Select(game => game == null ? string.Empty : game.name)
			.Subscribe(name =>
			{
				if (this.Caption != null) Caption.text = name;
			})
			.AddTo(this);
	}

	public void LoadFromGameVars()
	{
		// The list is not rebuilt while the menu is open, so mCurrentGame keeps pointing at the
		// shown entry.
		if (mVisible)
			return;

		mGames.Clear();

		var objects = GameVars.GetObject("MoreGames") as IList;
		if (objects != null)
		{
			for (int i = 0; i < objects.Count; ++i)
			{
				GamePromo	promo = GamePromo.FromObject(objects[i]);
				if (promo != null)
					mGames.Add(promo);
			}
		}

		UpdateNews();
	}

	// Use this for initialization
	void Start()
	{
		LoadFromGameVars();

		if (this.Display != null)
			this.Display.color = Color.black;
	}

	public void Show()
	{
		// Show does nothing when there are no promos.
		if (mVisible || mGames.Count == 0)
			return;
				
		mVisible = true;

		// Locks the TimeLock on this object; Hide unlocks it.
		GetComponent<TimeLock>().Lock();

		UpdateView(mCurrentGame);

		MoreGamesMenuGroup.alpha = 1.0f;
		MoreGamesMenuGroup.interactable = true;
		MoreGamesMenuGroup.blocksRaycasts = true;
	}

	public void Hide()
	{
		if (!mVisible)
			return;

		GetComponent<TimeLock>().Unlock();

		mVisible = false;

		MoreGamesMenuGroup.alpha = 0.0f;
		MoreGamesMenuGroup.interactable = false;
		MoreGamesMenuGroup.blocksRaycasts = false;

		UpdateNews();
	}

	public void UpdateView(int index)
	{
		if(mGames.Count == 0) {
			this.SelectedGame.Value = null;
			return;
		}

		// Wraps any index into range, because |index*count| + index is never negative and is
		// congruent to index. With 3 games, -1 gives (3 - 1) % 3 = 2, and 3 gives (9 + 3) % 3 = 0.
		mCurrentGame = (Mathf.Abs(index * mGames.Count) + index) % mGames.Count;

		var selectedGame = mGames[mCurrentGame];
		this.SelectedGame.Value = selectedGame;

		if (selectedGame != null) {
			// Marks the promo as viewed under "mgk_" plus its id; UpdateNews counts promos without
			// this flag.
			PlayerPrefs.SetInt(ksViewedKeyPrefix + selectedGame.id, 1);
		}
	}

	public void Next() { UpdateView(mCurrentGame + 1); }
	public void Previous() { UpdateView(mCurrentGame - 1); }

	void SetNews(int number)
	{
		News.transform.parent.gameObject.SetActive(true);
		News.text = string.Format("{0}", number);
	}

	void HideNews()
	{
		News.transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Counts unseen promos for the badge. It also moves mCurrentGame to the first unseen one, so
	/// the next Show opens it.
	/// </summary>
	public void UpdateNews()
	{
		NotificationButton.interactable = mGames.Count > 0;

		int numUnseen = 0;
		if(mGames.Count > 0) {
			for(int i = 0; i < mGames.Count; ++i) {
				if(PlayerPrefs.GetInt(ksViewedKeyPrefix + mGames[i].id, 0) == 0) {
					if(numUnseen == 0) mCurrentGame = i;
					numUnseen++;
				}
			}
		}

		if(numUnseen > 0) {
			this.SetNews(numUnseen);
		}
		else {
			this.HideNews();
		}
	}

	public void ShowNotificationButton()
	{
		NotificationButton.interactable = true;
		NotificationButton.GetComponent<Image>().color = NotificationButton.colors.normalColor;
	}

	void Update()
	{
		if (!mVisible)
			return;

		// The shared GameScene.BackKeyHandled flag is checked and then set, so a back press
		// already consumed elsewhere does not also close this menu.
		if(  (Input.GetKeyUp(KeyCode.Escape)
		   || InControl.InputManager.ActiveControllerDevice.Action2.WasReleased
		   || InControl.InputManager.ActiveDevice.GetControl(InControl.InputControlType.Back).WasReleased)
		   && !GameScene.BackKeyHandled
		) {
			GameScene.BackKeyHandled = true;
			Hide();
		}
	}
}

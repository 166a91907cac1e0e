using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// Shows one menu panel at a time. The panels are the direct children of this object that carry an
/// Animator, and a panel is named by its GameObject name ("MainMenu", "CarMenu", "PauseMenu",
/// "GameOver"). An open panel is an active GameObject and a closed one an inactive GameObject, so a
/// panel sees OnEnable when it opens and OnDisable when it closes. Opened panels are remembered for the
/// way back.
/// </summary>
public class ScreenManager : MonoBehaviour
{
	static ReactiveProperty<ScreenManager> msActive = new ReactiveProperty<ScreenManager>();

	/// <summary>
	/// The screen manager of the loaded scene, or null.
	/// </summary>
	public static ScreenManager Active { get { return msActive.Value; } }

	/// <summary>
	/// Emits the first active screen manager, at once if there is one, and completes.
	/// </summary>
	public static IObservable<ScreenManager> OnceActive
	{
		get { return msActive.Where(manager => manager != null).First(); }
	}

	Animator mCurrent;

	/// <summary>
	/// The panels that were open before the current one, the most recent last.
	/// </summary>
	List<Animator> mHistory = new List<Animator>();

	void Awake()
	{
		// Every panel starts closed; the scene opens the first one.
		foreach (Transform child in transform)
		{
			if (child.GetComponent<Animator>() != null)
				child.gameObject.SetActive(false);
		}

		msActive.Value = this;
	}

	void OnDestroy()
	{
		if (msActive.Value == this)
			msActive.Value = null;
	}

	/// <summary>
	/// Opens the panel with that name and returns it; null, with an error, when there is none.
	/// </summary>
	public Animator OpenPanel(string panelName)
	{
		Transform child = transform.Find(panelName);
		Animator panel = child != null ? child.GetComponent<Animator>() : null;
		if (panel == null)
		{
			Debug.LogError("[ScreenManager] no panel named " + panelName);
			return null;
		}
		return OpenPanel(panel);
	}

	/// <summary>
	/// Closes the current panel and opens the given one. Opening a panel that was open before goes
	/// back to it, so the panels opened after it are forgotten; any other panel is opened on top.
	/// </summary>
	public Animator OpenPanel(Animator panel)
	{
		if (panel == mCurrent)
			return panel;

		int index = mHistory.IndexOf(panel);
		if (index >= 0)
		{
			mHistory.RemoveRange(index, mHistory.Count - index);
		}
		else if (mCurrent != null)
		{
			mHistory.Add(mCurrent);
		}

		Show(panel);
		return panel;
	}

	/// <summary>
	/// Closes the current panel and opens the one before it; nothing happens on the first panel.
	/// </summary>
	public void GoBackOneScreen()
	{
		if (mHistory.Count == 0)
			return;

		Animator previous = mHistory[mHistory.Count - 1];
		mHistory.RemoveAt(mHistory.Count - 1);
		Show(previous);
	}

	/// <summary>
	/// Closes the current panel and leaves no panel open. The panels before it stay remembered.
	/// </summary>
	public void CloseCurrent()
	{
		Show(null);
	}

	void Show(Animator panel)
	{
		Animator closing = mCurrent;
		mCurrent = panel;

		if (closing != null)
			closing.gameObject.SetActive(false);
		if (panel != null)
			panel.gameObject.SetActive(true);
	}
}

/*
 * Grid slot that holds the item it shows and reports whether that item is the panel's selection.
 * MakeActive selects the item and plays the select sound only when the selection changes.
 */
using UnityEngine;
using System;
using UniRx;

public class UnlockPanelItem : MonoBehaviour {

	public UnlockPanel panel;
	public ReactiveProperty<IUnlockable> item = new ReactiveProperty<IUnlockable>();

	public IObservable<bool> selected{ get; private set; }

	void Awake() 
	{
		// panel must be assigned before Awake. A null selection never counts as matching, even for
		// an empty slot.
		selected = item.CombineLatest(panel.SelectedItemAsObservable, (shownItem, selectedItem) => selectedItem != null && shownItem == selectedItem);
	}

	public void MakeActive ()
	{
		bool alreadySelected = (panel.SelectedItem == item.Value);

		panel.SelectedItem = item.Value;

		if(!alreadySelected && !string.IsNullOrEmpty(panel.selectItemAudioId)) {
			AudioController.Play(panel.selectItemAudioId);
		}
	}
}

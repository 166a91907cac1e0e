/*
 * ScriptableObject asset that holds a serialized PlayerDataModels.TitleData. It exposes the data
 * and its store as single-value observables and looks up store items by id.
 */
using System;
using System.Linq;

using UnityEngine;

using UniRx;
using PlayerDataModels;

[CreateAssetMenu]
public class TitleData : ScriptableObject
{
    /// <summary>
    /// The model type is written fully qualified because this class has the same name.
    /// </summary>
    [SerializeField]
    private PlayerDataModels.TitleData m_TitleData;

    /// <summary>
    /// Emits the field's value at subscription time and then completes.
    /// </summary>
    public IObservable<PlayerDataModels.TitleData> data
    {
        get { return Observable.Return(m_TitleData); }
    }

    public IObservable<Store> store
    {
        get { return data.Select(titleData => titleData.Store); }
    }

    /// <summary>
    /// Returns the first item whose Id matches exactly. Returns null when the data, store or item
    /// list is missing or nothing matches, and skips null list entries.
    /// </summary>
    public PlayerDataModels.StoreItem FindItem(string itemId)
    {
        if (m_TitleData != null && m_TitleData.Store != null)
        {
            if (m_TitleData.Store.Items != null)
            {
                var itemCount = m_TitleData.Store.Items.Count;
                for (var i = 0; i < itemCount; ++i)
                {
                    var item = m_TitleData.Store.Items[i];
                    if (item == null) continue;

                    if (item.Id == itemId)
                    {
                        return item;
                    }
                }
            }
        }
        return null;
    }

    private void OnEnable()
    {
        if (!Application.isPlaying) return;
    }
}

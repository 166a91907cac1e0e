using UnityEngine;
using UniRx;
using System;


public class MultiPageIndicator : MonoBehaviour
{
	public GameObject selectedPrefab;
    public GameObject unselectedPrefab;

    public ReactiveProperty<int> indicatedPage = new ReactiveProperty<int>();

    Transform selectedIndicator;
    IDisposable mPageSubscription;
    private int numPages = 3;

    /// <summary>
    /// Called again whenever the panel's items change: the dots and the subscription of the last
    /// call are replaced. With no pages there is no dot to move.
    /// </summary>
    public void Init(int numPages, int initiallySelected = 0)
    {
        this.numPages = numPages;
        for (int i = transform.childCount - 1; i >= 0; i--)
            DestroyImmediate(transform.GetChild(i).gameObject);
        selectedIndicator = null;
        if (mPageSubscription != null)
            mPageSubscription.Dispose();

        for (int i = 0; i < numPages; i++)
        {
            // Only the dot at initiallySelected becomes the moving indicator, so that index must
            // lie within 0 to numPages-1.
            GameObject prefab = (initiallySelected == i) ? selectedPrefab : unselectedPrefab;
            var go = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity, transform);
            go.transform.localPosition = Vector3.zero;
            if (initiallySelected == i)
                selectedIndicator = go.transform;
        }

        mPageSubscription = indicatedPage.Where(_ => selectedIndicator != null).Subscribe(page =>
        {
            // Moving the single selected dot to sibling index page places it at that slot among
            // the unselected dots.
            selectedIndicator.SetSiblingIndex(page);
        }).AddTo(this);
    }
}

/*
 * Keeps the list of GameObjects registered as views of this object. DataView adds and removes
 * entries, and GetDataView returns the first match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataObject : MonoBehaviour
{
	private List<GameObject> dataViews = new List<GameObject>();

	public void RegisterDataView (GameObject dataView)
	{
		if(dataView==null) return;
		dataViews.Add(dataView);
	}

	public void UnregisterDataView(GameObject dataView)
	{
		dataViews.Remove(dataView);
	}

	public T GetDataView<T>(String tag = null)  where T : Component
	{
		T ret = null;
		int count = dataViews.Count;
		// Scans in registration order and skips null entries. A null tag matches any view, and the
		// first entry with a T component wins.
		for(int i=0; i<count; ++i)
		{
			if(dataViews [i] != null) {
				if(tag==null||dataViews[i].CompareTag(tag))
				{
					T view = dataViews [i].GetComponent<T> ();
					if(view!=null)
					{
						return view;
					}
				}
			}
		}

		return ret;
	}
}

/*
 * Static lookup from a data object, or any component on it, to its first registered view that
 * carries a T component, optionally filtered by tag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataManager
{
	public static T GetDataView<T>(GameObject dataObject, String tag = null) where T : Component 
	{
		if(dataObject==null) {
			throw new ArgumentNullException();
		}

		T ret = null;
		DataObject d = dataObject.GetComponent<DataObject>();
		if(d!=null)
		{
			ret = d.GetDataView<T>(tag);
		}
		// A missing DataObject and an absent matching view both end here as a KeyNotFoundException
		// rather than a null result.
		if(ret==null) {
			throw new KeyNotFoundException("No data view found for data object "+dataObject);
		}
		return ret;
	}

	public static T GetDataView<T>(Component dataComponent, String tag = null) where T : Component  {
		if(dataComponent==null) {
			throw new ArgumentNullException();
		}
		return GetDataView<T>(dataComponent.gameObject, tag);
	}
}

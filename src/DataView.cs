/*
 * Links this GameObject as a view of a data object. Setting dataObject unregisters from the old
 * object and registers with the new one, adding a DataObject component there if it has none.
 */
using UnityEngine;

public class DataView : MonoBehaviour
{
	[SerializeField]
	private GameObject _dataObject;
	private bool _registered;

	public GameObject dataObject {
		get {
			return _dataObject;
		}
		set {
			if (_registered) {
				// Reassigning the same object while registered does nothing, so the view is not
				// added twice.
				if (_dataObject == value) {
					return;
				}
				Unregister ();
			}

			_dataObject = value;

			if (_dataObject != null) {
				Register ();
			}
		}
	}

	void Unregister()
	{
		if(!_registered) return;
		if (_dataObject != null) {
			_dataObject.GetComponent<DataObject> ().UnregisterDataView (gameObject);
		}
		_registered = false;
	}

	void Register()
	{
		DataObject obj = _dataObject.GetComponent<DataObject>();
		if(obj==null) {
			obj = _dataObject.AddComponent<DataObject>();
		}
		obj.RegisterDataView(gameObject);
		_registered = true;
	}

	void Awake ()
	{
		// Registers values assigned in the inspector, because those bypass the property setter.
		if (_dataObject != null && !_registered) {
			Register ();
		}
	}

	void OnDestroy ()
	{
		Unregister ();
	}
}

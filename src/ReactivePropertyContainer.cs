/*
 * Builds the shared data of a subclass by reflection when it is enabled. Each public field of T
 * whose type is recognized gets a new reactive property or player-data object, seeded from a
 * non-public field with the same name and an "m_" prefix. Plain reactive properties are also
 * stored by name in a dictionary, which GetProperty and the typed getters share. Subclasses hook
 * in through CreateDataContainer (before fields are filled), MigrateData (after, when nothing was
 * loaded) and CreateCloudSaveProvider (last). OnDisable clears the registry so the next enable can
 * build it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniRx;
using UnityEngine;



/// <summary>
/// Base class for the shared data. The shared data gets all ReactiveProperties instantiated in
/// OnEnable and distributed so that MonoBehaviours or other scripts can easily subscribe to the
/// data and properly update their views.
/// </summary>
public abstract class ReactivePropertyContainer<T> : ScriptableObject, IPropertyFactory where T : ReactivePropertyContainer<T> {
	/// <summary>
	/// Stays null unless CreateDataContainer assigns it; while null, fields of the player-data
	/// types are skipped and keep their previous value.
	/// </summary>
	protected PlayerDataContainer mDataContainer;
	/// <summary>
	/// Not assigned by this class; subclasses set it.
	/// </summary>
	protected ICloudSaveProvider mCloudSaveProvider;

	/// <summary>
	/// Keyed by the public field name or by the name given to GetProperty; each name can be added
	/// once per enable.
	/// </summary>
	protected Dictionary<string, PropertyContainer> mProperties = new Dictionary<string, PropertyContainer>();
	protected CompositeDisposable mDisposables = new CompositeDisposable();


	protected ReactivePropertyContainer() {
	}



	/// <summary>
	/// Returns a new array each call, so properties added later do not appear in an array already
	/// returned.
	/// </summary>
	public PropertyContainer[] AllProperties {
		get { return mProperties.Values.ToArray(); }
	}



	/// <summary>
	/// Runs first in OnEnable so that mDataContainer exists before the player-data fields are
	/// bound.
	/// </summary>
	protected virtual void CreateDataContainer() {}

	protected virtual void CreateCloudSaveProvider() {}

	/// <summary>
	/// Called only when a data container exists and LoadFromLocalStorage returns false.
	/// </summary>
	protected virtual void MigrateData() {}

	void OnEnable() {
		CreateDataContainer();
			
		// Non-public fields hold the serialized seed values; public fields receive the created
		// properties.
		var nonPublicFields = typeof(T).GetFields(
			BindingFlags.NonPublic | BindingFlags.Instance
		);
		var publicFields = typeof(T).GetFields();

		#region inline type descriptors for faster switch
		// Field types are compared for exact equality, so a field declared as a subclass or
		// interface of these types matches no branch and stays unset.
		var tLong = typeof(ReactiveProperty<long>);
		var tInt = typeof(ReactiveProperty<int>);
		var tBool = typeof(ReactiveProperty<bool>);
		var tStringArray = typeof(ReactiveProperty<string[]>);
		var tString = typeof(ReactiveProperty<string>);
		var tPlayerBalance = typeof(PlayerBalance);
		var tPlayerStatistic = typeof(PlayerStatistic);
		var tPlayerValue = typeof(PlayerValue);
		var tPlayerStackableItem = typeof(PlayerStackableItem);
		var tPlayerUnion = typeof(PlayerUnion);
		var tSyncStrategyAttribute = typeof(SyncStrategyAttribute);
		#endregion

		//Create a dictionary to find referenced fields
		var serializedFields = new Dictionary<string, FieldInfo>();
		// Example: a private long m_Coins becomes the seed for a public field named Coins.
		foreach(var field in nonPublicFields) {
			if(field.Name.StartsWith("m_")) serializedFields.Add(field.Name.Substring(2), field);
		}

		foreach(var prop in publicFields) {
			FieldInfo serializedField;
			// Each branch accepts a seed only if its type matches exactly; for example, an int
			// m_Level beside a public ReactiveProperty<long> Level gives a null default.
			if(prop.FieldType == tLong) {
				//Parameter
				object value = null;
				if(serializedFields.TryGetValue(prop.Name, out serializedField) && serializedField.FieldType == typeof(long)) {
					value = serializedField.GetValue(this);
				}
				// The field is set from the registered container, so it and GetLongProperty with
				// the same name reach the same container.
				var dataProp = AddProperty(prop.Name, PropertyContainer.ValueType.Long, value);
				//Set public field
				prop.SetValue(this, dataProp.Long);
			}
			else if(prop.FieldType == tInt) {
				//Parameter
				object value = null;
				if(serializedFields.TryGetValue(prop.Name, out serializedField) && serializedField.FieldType == typeof(int)) {
					value = serializedField.GetValue(this);
				}
				var dataProp = AddProperty(prop.Name, PropertyContainer.ValueType.Int, value);
				//Set public field
				prop.SetValue(this, dataProp.Int);
			}
			else if(prop.FieldType == tBool) {
				object value = null;
				if(serializedFields.TryGetValue(prop.Name, out serializedField) && serializedField.FieldType == typeof(bool)) {
					value = serializedField.GetValue(this);
				}
				var dataProp = AddProperty(prop.Name, PropertyContainer.ValueType.Bool, value);
				prop.SetValue(this, dataProp.Bool);
			}
			else if(prop.FieldType == tString) {
				object value = null;
				if(serializedFields.TryGetValue(prop.Name, out serializedField) && serializedField.FieldType == typeof(string)) {
					value = serializedField.GetValue(this);
				}
				var dataProp = AddProperty(prop.Name, PropertyContainer.ValueType.String, value);
				prop.SetValue(this, dataProp.String);
			}
			else if(prop.FieldType == tStringArray) {
				object value = null;
				if(serializedFields.TryGetValue(prop.Name, out serializedField) && serializedField.FieldType == typeof(string[])) {
					value = serializedField.GetValue(this);
				}
				var dataProp = AddProperty(prop.Name, PropertyContainer.ValueType.StringArray, value);
				prop.SetValue(this, dataProp.StringArray);
			}
			else if(prop.FieldType == tPlayerBalance && mDataContainer != null) {
				object value = null;
				if(serializedFields.TryGetValue(prop.Name, out serializedField) && serializedField.FieldType == typeof(long)) {
					value = serializedField.GetValue(this);
				}
				// A missing or mistyped seed becomes 0.
				var dataProp = new PlayerBalance(mDataContainer, prop.Name, value == null ? 0 : (long)value);
				prop.SetValue(this, dataProp);
			}
			else if(prop.FieldType == tPlayerStatistic && mDataContainer != null) {
				object value = null;
				if(serializedFields.TryGetValue(prop.Name, out serializedField) && serializedField.FieldType == typeof(long)) {
					value = serializedField.GetValue(this);
				}
				var dataProp = new PlayerStatistic(mDataContainer, prop.Name, value == null ? 0 : (long)value);
				prop.SetValue(this, dataProp);
			}
			else if(prop.FieldType == tPlayerValue && mDataContainer != null) {
				object value = null;
				if(serializedFields.TryGetValue(prop.Name, out serializedField) && serializedField.FieldType == typeof(double)) {
					value = serializedField.GetValue(this);
				}
				// Uses Latest unless the field has a SyncStrategyAttribute, and then only the
				// first attribute's strategy.
				var syncStrategy = PlayerValue.SyncStrategy.Latest;
				var customAttributes = prop.GetCustomAttributes(tSyncStrategyAttribute, false);
				if(customAttributes != null && customAttributes.Length > 0) {
					syncStrategy = ((SyncStrategyAttribute)customAttributes[0]).strategy;
				}
				var dataProp = new PlayerValue(mDataContainer, prop.Name, value == null ? 0 : (double)value, syncStrategy);
				prop.SetValue(this, dataProp);
			}
			else if(prop.FieldType == tPlayerStackableItem && mDataContainer != null) {
				object value = null;
				if(serializedFields.TryGetValue(prop.Name, out serializedField) && serializedField.FieldType == typeof(long)) {
					value = serializedField.GetValue(this);
				}
				// The seed is serialized as a long but is narrowed to int by the cast; in an
				// unchecked context, values beyond the int range wrap.
				var dataProp = new PlayerStackableItem(mDataContainer, prop.Name, value == null ? 0 : (int)(long)value);
				prop.SetValue(this, dataProp);
			}
			else if(prop.FieldType == tPlayerUnion && mDataContainer != null) {
				// PlayerUnion takes no seed value.
				var dataProp = new PlayerUnion(mDataContainer, prop.Name);
				prop.SetValue(this, dataProp);
			}
		}

		//If the data container does not load any data, check if there is
		//data to migrate (in playerprefs, for example)
		if (mDataContainer != null && !mDataContainer.LoadFromLocalStorage()) {
			MigrateData();
		}

		// Runs whether or not data was loaded or migrated.
		CreateCloudSaveProvider();
	}

	protected virtual void OnCloudSaveChanged(CloudSave save) {
	}

	void OnDisable() {
		// Clear disposes the current subscriptions; the properties are made again by the next
		// enable.
		mDisposables.Clear();
		// Emptying the dictionary lets the next OnEnable add the same names again without
		// AddProperty throwing.
		mProperties.Clear();
	}

	/// <summary>
	/// Resets every registered property, and resets the player-data objects through the data
	/// container only when one exists.
	/// </summary>
	public void ResetAllValues() {
		foreach(var prop in mProperties.Values) {
			prop.ResetValue();
		}
		if(mDataContainer != null) {
			mDataContainer.Reset();
		}
	}


	#region Shared Data Properties and Services

    /// <summary>
    /// For an unknown name, creates and keeps an untyped container, so the typed getters never
    /// return null. A later AddProperty with that name would then throw.
    /// </summary>
    public PropertyContainer GetProperty(string name) {
		PropertyContainer prop;
		if(!mProperties.TryGetValue(name, out prop)) {
			prop = new PropertyContainer(this, name);
			mProperties.Add(name, prop);
		}
		return prop;
	}

	private PropertyContainer AddProperty(string name, PropertyContainer.ValueType type, object defaultValue) {
		PropertyContainer prop;
		if(!mProperties.TryGetValue(name, out prop)) {
			prop = new PropertyContainer(this, name, type, defaultValue);
			mProperties.Add(name, prop);
		} else {
			throw new Exception("Property already added: "+name);
		}
		return prop;
	}

    /// <summary>
    /// Forwards to the data container.
    /// </summary>
    public IObservable<long> GetBalance(string key) {
        return mDataContainer.GetBalance(key);
    }

	public ReactiveProperty<long> GetLongProperty(string name) {
		return GetProperty(name).Long;
	}

	public ReactiveProperty<int> GetIntProperty(string name) {
		return GetProperty(name).Int;
	}

	public ReactiveProperty<bool> GetBoolProperty(string name) {
		return GetProperty(name).Bool;
	}

	public ReactiveProperty<string> GetStringProperty(string name) {
		return GetProperty(name).String;
	}

	public ReactiveProperty<string[]> GetStringArrayProperty(string name) {
		return GetProperty(name).StringArray;
	}

	/// <summary>
	/// toAdd goes to PlayerVault.CheckKey before the set is touched. A new array is always
	/// assigned, never mutated in place, so the ReactiveProperty sees a changed value and notifies.
	/// Example: ["a"] plus "b" gives ["a","b"] and returns true, while adding "a" again returns
	/// false and leaves the set unchanged.
	/// </summary>
	public bool AddToSet(string arrayName, string toAdd) {
		PlayerVault.CheckKey(toAdd);
		var property = GetStringArrayProperty(arrayName);
		var value = property.Value;
		if(value == null) {
			property.Value = new string[] { toAdd };
			return true;
		} else if(!value.Contains(toAdd)) {
			property.Value = value.Concat(new string[] { toAdd }).ToArray();
			return true;
		}
		return false;
	}

	public bool IsInSet(string key, string value) {
		var entries = GetStringArrayProperty(key).Value;
		return entries != null && entries.Contains(value);
	}

	/// <summary>
	/// A ReactiveProperty sends its current value on subscribe, so the stream starts with the
	/// present membership and then follows each change.
	/// </summary>
	public IObservable<bool> IsInSetAsObservable(string key, string value) {
		var property = GetStringArrayProperty(key);
		return property.Select(arr => arr != null && arr.Contains(value));
	}

	/// <summary>
	/// List.Remove drops only the first match; the property is reassigned only when something was
	/// removed, so a missing value causes no notification.
	/// </summary>
	public void RemoveFromSet(string key, string value) {
		var property = GetStringArrayProperty(key);
		if(property.Value != null) {
			var list = new List<string>(property.Value);
			if(list.Remove(value)) {
				property.Value = list.ToArray();
			}
		}
	}

	#endregion


	#region IPropertyFactory

	// The plain properties live in the PlayerVault: each starts from its stored value and writes
	// every change back.
	public ReactiveProperty<long> CreateLongProperty(string key, long defaultValue = 0) {
		return PlayerVault.Load(key, defaultValue);
	}

	public ReactiveProperty<int> CreateIntProperty(string key, int defaultValue = 0) {
		return PlayerVault.Load(key, defaultValue);
	}

	public ReactiveProperty<bool> CreateBoolProperty(string key, bool defaultValue = false) {
		return PlayerVault.Load(key, defaultValue);
	}

	public ReactiveProperty<string> CreateStringProperty(string key, string defaultValue = "") {
		return PlayerVault.Load(key, defaultValue);
	}

	public ReactiveProperty<string[]> CreateStringArrayProperty(string key, string[] defaultValue = null) {
		return PlayerVault.Load(key, defaultValue);
	}

	#endregion
}

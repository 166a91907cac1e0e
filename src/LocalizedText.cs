/*
 * Keeps a UI Text showing the localized string for a chosen key and file. It refreshes on enable,
 * whenever the key or file changes, and on a direct call. Because it runs in edit mode, this also
 * happens in the editor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[ExecuteInEditMode]
public class LocalizedText : MonoBehaviour 
{
	public bool addTVSuffix = false;

	[SerializeField]
	private string				m_StringKey = string.Empty;
	public string				stringKey
	{
		get	{ return m_StringKey; }
		set
		{
			// Refreshes only on a real change, so assigning the same value does no lookup.
			if(m_StringKey != value)
			{
				m_StringKey = value;
				_UpdateString();
			}
		}
	}

	[SerializeField]
	private string				m_StringFile = string.Empty;
	public string				stringFile
	{
		get	{ return m_StringFile; }
		set
		{
			if(m_StringFile != value)
			{
				m_StringFile = value;
				_UpdateString();
			}
		}
	}

	private void _UpdateString()
	{
		// The suffix is written into the stored key itself. The EndsWith check stops repeated
		// refreshes from growing "_TV_TV".
		if(addTVSuffix && BundleVersionBindings.IsDeviceTV) 
		{
			if( !m_StringKey.EndsWith("_TV") )
				m_StringKey += "_TV";
		}

		string localString = Localize.getLocalizedString(m_StringFile, m_StringKey, false);
		// When no localized string is found, the raw key is shown, so missing entries stay
		// visible.
		if(localString == null)
			localString = m_StringKey;
		
		GetComponent<Text>().text = localString;
	}

	void OnEnable()
	{
		_UpdateString ();
	}

	public void UpdateText()
	{
		_UpdateString ();
	}

}

using System.Linq;
using UnityEngine;

/// <summary>
/// Registry of the power-ups, looked up by key like a PrefabCollectionImpl looks up its prefabs by
/// name. Entries left empty are skipped.
/// </summary>
[CreateAssetMenu]
public class PowerUpCollection : ScriptableObject
{
	[SerializeField] PowerUpInfo[] m_PowerUps;

	public PowerUpInfo[] GetObjects()
	{
		if (m_PowerUps == null)
		{
			return new PowerUpInfo[0];
		}
		return m_PowerUps.Where(p => p != null).ToArray();
	}

	/// <summary>
	/// Null for an empty or unknown key, so "no power-up" finds nothing.
	/// </summary>
	public PowerUpInfo FindObject(string key)
	{
		if (string.IsNullOrEmpty(key))
		{
			return null;
		}
		return GetObjects().FirstOrDefault(p => p.key == key);
	}
}

/*
 * Stores serialized achievement and leaderboard entries, each with an id and two further ids, and
 * finds an entry by its id.
 */
using System;
using UnityEngine;



/// <summary>
/// This is an immutable data container that will help resolve leaderboard and achievement IDs.
/// </summary>
[CreateAssetMenu]
public class SocialData : ScriptableObject
{
	[Serializable]
	public class SocialId
	{
		public string id, gpgId, gcId;
	}

	[SerializeField]
	SocialId[] m_Achievements;

	[SerializeField]
	SocialId[] m_Leaderboards;


	/// <summary>
	/// The query is lower-cased before exact comparison, so "Win" finds an entry stored as "win"
	/// but never one stored as "Win". A null or empty id, or a missing list, gives null.
	/// </summary>
	public SocialId GetAchievement(string id)
	{
		if (m_Achievements == null || string.IsNullOrEmpty(id))
		{
			return null;
		}
		id = id.ToLower();
		for (int i = 0; i < m_Achievements.Length; i++)
		{
			if (m_Achievements[i] != null && m_Achievements[i].id == id)
			{
				return m_Achievements[i];
			}
		}
		return null;
	}

	public SocialId GetLeaderboard(string id)
	{
		if (m_Leaderboards == null || string.IsNullOrEmpty(id))
		{
			return null;
		}
		id = id.ToLower();
		for (int i = 0; i < m_Leaderboards.Length; i++)
		{
			if (m_Leaderboards[i] != null && m_Leaderboards[i].id == id)
			{
				return m_Leaderboards[i];
			}
		}
		return null;
	}
}

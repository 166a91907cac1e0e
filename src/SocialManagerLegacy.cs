using UnityEngine;

/// <summary>
/// What remains of the old social layer: the friend profiles shown on the road's car avatars.
/// </summary>
public static class SocialManagerLegacy
{
	public interface IProfile
	{
		string name { get; }
		Texture2D image { get; }
	}
}

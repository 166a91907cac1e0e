using UnityEngine.SocialPlatforms;

/// <summary>
/// The signed-in player, as a social provider hands it to the Authenticate callback; wraps the
/// platform's local user.
/// </summary>
public class SocialLocalUser
{
	readonly ILocalUser mUser;

	public SocialLocalUser(ILocalUser user)
	{
		mUser = user;
	}
}

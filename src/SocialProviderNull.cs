/// <summary>
/// Stands in as the social provider on platforms without one. It reports no support, never
/// authenticates, and ends every report request without producing a value.
/// </summary>
public class SocialProviderNull : ISocialProvider
{
    public bool IsPlatformSupported()
    {
        return false;
    }

    public void Activate()
    { }

    public void Authenticate(System.Action<SocialLocalUser> success, System.Action error, bool silently)
    {
        // The error callback runs before Authenticate returns, so callers see the failure
        // synchronously.
        error();
    }

    public bool IsAuthenticated()
    {
        return false;
    }

    public bool IsSignOutSupported()
    {
        return false;
    }

    public void SignOut()
    {}

    public System.IObservable<bool> UnlockAchievement(SocialData.SocialId id)
    {
        // Empty completes without any value, unlike Return(false), so subscribers see only
        // completion.
        return UniRx.Observable.Empty<bool>();
    }

    public System.IObservable<bool> ReportScore(SocialData.SocialId id, long score)
    {
        return UniRx.Observable.Empty<bool>();
    }

    public void ShowLeaderboard(SocialData.SocialId id)
    {}
}

#if UNITY_ANDROID
public class SocialProviderGoogle : ISocialProvider
{
    public static readonly string ksPlayerPrefsPrefix = "gpg.";

    bool mActive = false;
    public bool IsPlatformSupported()
    {
        return true;
    }

    public void Activate()
    {
        if(mActive)
            return;

        GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder builder = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder();
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = builder.EnableSavedGames().Build();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.Activate();
        mActive = true;
    }

    public void Authenticate(System.Action<SocialLocalUser> success, System.Action error, bool silently)
    {
        GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((ok) =>
        {
            if (ok)
            {
                success(new SocialLocalUser(GooglePlayGames.PlayGamesPlatform.Instance.localUser));
            }
            else
            {
                error();
            }
        }, silently);
    }

    public bool IsAuthenticated()
    {
        return GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated();
    }

    public bool IsSignOutSupported()
    {
        return true;
    }

    public void SignOut()
    {
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
    }

    public System.IObservable<bool> UnlockAchievement(SocialData.SocialId id)
    {
        if (id == null || string.IsNullOrEmpty(id.gpgId))
            return UniRx.Observable.Empty<bool>();

        if (!IsAuthenticated())
            return UniRx.Observable.Return(false);

        // check if achievement is already unlocked
        string prefsKey = ksPlayerPrefsPrefix + id.gpgId;
        if (UnityEngine.PlayerPrefs.GetString(prefsKey) == GooglePlayGames.PlayGamesPlatform.Instance.localUser.id)
            return UniRx.Observable.Return(true);

        UniRx.AsyncSubject<bool> pResult = new UniRx.AsyncSubject<bool>();
        GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(id.gpgId, 100.0, (success) =>
        {
            if (success)
                UnityEngine.PlayerPrefs.SetString(prefsKey, GooglePlayGames.PlayGamesPlatform.Instance.localUser.id);

            pResult.OnNext(success);
            pResult.OnCompleted();
        });

        return pResult;
    }

    public System.IObservable<bool> ReportScore(SocialData.SocialId id, long score)
    {
        if (id == null || string.IsNullOrEmpty(id.gpgId))
            return UniRx.Observable.Empty<bool>();

        if (!IsAuthenticated())
            return UniRx.Observable.Return(false);

        UniRx.AsyncSubject<bool> pResult = new UniRx.AsyncSubject<bool>();
        GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(score, id.gpgId, (success) =>
        {
            pResult.OnNext(success);
            pResult.OnCompleted();
        });

        return pResult;
    }

    public void ShowLeaderboard(SocialData.SocialId id)
    {
        if (id == null || string.IsNullOrEmpty(id.gpgId))
            GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI();
        else
            GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(id.gpgId);
    }
}
#endif

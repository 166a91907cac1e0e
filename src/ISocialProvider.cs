/*
 * Social platform contract: support and authentication checks, callback-based authentication with
 * a silent flag, optional sign-out, leaderboard display, and achievement unlocks and score reports
 * keyed by SocialData.SocialId that return bool observables.
 */
using UnityEngine;
using System;
using UniRx;

public interface ISocialProvider
{
	bool IsPlatformSupported();

	void Activate();

	bool IsAuthenticated();

	void Authenticate( System.Action<SocialLocalUser> success, System.Action error, bool silently );

	bool IsSignOutSupported();

	void SignOut();

	IObservable<bool> UnlockAchievement( SocialData.SocialId id );

	IObservable<bool> ReportScore( SocialData.SocialId id, long score );

	void ShowLeaderboard( SocialData.SocialId id );
}

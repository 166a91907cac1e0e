/*
 * Controls whether the device screen may sleep. StayAwake keeps it on at once, while AllowSleep
 * only schedules the release after kMinTimeBeforeAllowingSleep seconds, which LateUpdate on a
 * single hidden instance applies.
 */
using UnityEngine;

public class ScreenLock : MonoBehaviour
{
    static AndroidJavaObject msAndroidActivity = null;
    static AndroidJavaObject msAndroidApplication = null;
    static ScreenLock	msObjectInstance;
    static bool	msSleepAllowed = false;

    static bool msAllowSleep = false;
    static float msAllowSleepAfter = 0;
    public static readonly float kMinTimeBeforeAllowingSleep = 15.0f;

    void LateUpdate()
    {
		// Only the instance created by InitObject applies the pending release.
		if( msObjectInstance != this )
			return;

        // This is unscaled real time, so changing timeScale does not delay the release.
        if( msAllowSleep && Time.realtimeSinceStartup > msAllowSleepAfter )
        {
            SetStayAwake( false );
            msSleepAllowed = true;
            msAllowSleep = false;
        }
    }

    // MAIN PRIVATE METHODS
    static void SetStayAwake( bool stayAwake )
    {
        Screen.sleepTimeout = stayAwake ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
    }

    static void InitObject()
    {
        if( msObjectInstance != null )
            return;

        GameObject lObject = new GameObject("ScreenLock");
        msObjectInstance = lObject.AddComponent<ScreenLock>();
        DontDestroyOnLoad(lObject);

        SetStayAwake(true);	//Prevent from locking when we got first method call
        msSleepAllowed = false;
    }

    //MAIN PUBLIC METHODS
    public static void StayAwake()
    {
        InitObject();

        // NeverSleep is re-applied only if the release already happened; clearing msAllowSleep
        // below also cancels any release still pending.
        if( msSleepAllowed )
        {
            SetStayAwake( true );
            msSleepAllowed = false;
        }
        msAllowSleep = false;
    }

		
    public static void AllowSleep()
    {
        InitObject();
        // Repeated calls while a release is pending keep the original deadline.
        if( !msAllowSleep )
        {
            msAllowSleep = true;
            msAllowSleepAfter = Time.realtimeSinceStartup + kMinTimeBeforeAllowingSleep;
        }
    }
}

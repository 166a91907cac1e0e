using UnityEngine;

public class GamePlatform
{
    /// <summary>
    /// Same answer as IsButtonRemoteTV and HasKeyInput; all three read one device flag.
    /// </summary>
    public static bool IsTV
    {
        get
        {
            bool isTv = false;
            
            isTv = BundleVersionBindings.IsDeviceTV;
            
            return isTv;
        }
    }

    public static bool IsButtonRemoteTV
    {
        get
        {
            return BundleVersionBindings.IsDeviceTV;
        }
    }

    public static bool isAppleTV
    {
        get
        {
            // Always false here, whatever the device.
            bool isTv = false;
            return isTv;
        }
    }

    public static bool HasKeyInput
    {
        get
        {
            bool hasKeyInput = false;
            hasKeyInput = BundleVersionBindings.IsDeviceTV;
            return hasKeyInput;
        }
    }
}

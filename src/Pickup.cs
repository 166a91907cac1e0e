/*
 * Lets the player detonate their own car, spawning a crash explosion on it, and shows a one-time
 * tooltip for the control. Update polls keyboard, TV and controller input and calls Explode.
 * Explode crashes the car and spawns the explosion once its checks pass. ForceExplode spawns it at
 * most once until OnSpawned clears the flag. The first crash reported with another car of type
 * "Pickup" also triggers it. A saved PlayerPrefs flag stops the tooltip from returning after a
 * successful detonation.
 */
using UnityEngine;
using InControl;

public class Pickup : MonoBehaviour
{
    PlayerCar mPlayerCar;
	public Explosion crashExplosion;

    static readonly string TooltipName = "DetonateTooltip";

    bool mTooltipShown = false;

    bool mFirstCrash = true;

    bool mHasExploded = false;

    void Awake()
    {
        mPlayerCar = GetComponent<PlayerCar>();
        // The tooltip is set only for a player car whose saved flag is still 0; the key suffix
        // picks platform-specific text.
        if(mPlayerCar != null && PlayerPrefs.GetInt(TooltipName, 0) == 0 && Tooltip.Instance != null)
        {
            if(GamePlatform.IsButtonRemoteTV)
            {
                Tooltip.Instance.tooltip = (TooltipName + "_TV").l();
            }
            else if (GamePlatform.isAppleTV)
            {
                Tooltip.Instance.tooltip = (TooltipName + "_ATV").l();
            }
            else
            {
                Tooltip.Instance.tooltip = TooltipName.l();
            }

            mTooltipShown = true;
        }
    }

    void OnSpawned()
    {
        mHasExploded = false;
    }

    void HideTooltip(bool success = true)
    {
        if(mTooltipShown)
        {
            if(success)
            {
                // Only a real detonation marks the tooltip as learned. A plain crash hides it but
                // lets it show again next time.
                PlayerPrefs.SetInt(TooltipName, 1);
            }

            Tooltip.DestroyTooltip();
            mTooltipShown = false;
        }
    }

    void Update()
    {
        if((Input.GetKeyDown(KeyCode.Space) || 
			((GamePlatform.IsTV && 
				InputManager.ActiveDevice.GetControl(InControlExtended.InControlType.TrackPadUpDown).WasPressed) || 
					InputManager.ActiveDevice.GetControl(InControlExtended.InControlType.Enter).WasPressed ||
					InputManager.ActiveControllerDevice.RightTrigger.WasPressed)) && 
			GameSceneManager.Paused == false)
        {
            Explode();
        }
    }

    void OnCrashed(Car car)
    {
        HideTooltip(false);
    }

    void Explode()
    {
        // Input is ignored with no player car, before the game starts, while car.Autobahn is null,
        // or after the car has crashed.
        if(mPlayerCar == null)
        {
            return;
        }

        if(!GameSceneManager.GameStarted)
        {
            return;
        }

        if (mPlayerCar.car.Autobahn == null)
        {
            return;
        }

        if (mPlayerCar.car.HasCrashed)
        {
            return;
        }

        mPlayerCar.car.Crash(0f);

        ForceExplode();

        HideTooltip();

    }
	
	void ForceExplode()
	{
		if(mHasExploded)
		{
			return;
		}

		Explosion currentExplosion = Object.Instantiate (crashExplosion, this.transform.position, Quaternion.identity);
			// The explosion is parented to this object so it moves with the car.
			currentExplosion.transform.parent = this.transform;

		mHasExploded = true;
	}

    void HandleDoubleTap()
    {
        Explode();
    }

    void OnSwipeUp()
    {
        Explode();
    }

    void OnCarCrashedWithPlayer(Car otherCar)
    {
        // Only the first crash reported counts, whatever the other car's type.
        if(mFirstCrash == false)
        {
            return;
        }

        if (otherCar != null && mPlayerCar != null && otherCar.carType.CompareTo("Pickup") == 0)
        {
            ForceExplode();
            AchievementManager.UnlockAchievement("TNT");
        }

        mFirstCrash = false;
    }
	
	void DoAction()
    {
		if(mPlayerCar == null)
        {
        	return;
		}

        if(mPlayerCar.car.HasCrashed) {
            // After a crash the ExplodeTNT message is sent instead of Explode.
            SendMessage("ExplodeTNT", SendMessageOptions.DontRequireReceiver);
            return;
        }
		
		SendMessage("Explode", SendMessageOptions.DontRequireReceiver);
    }
}

/*
 * Makes the CanvasGroup pulse once the player's car reports a crash.
 */
using UnityEngine;
using System.Linq;
using UniRx;


public class PostCrashUI : MonoBehaviour
{
    private CanvasGroup mCanvasGroup;

    private bool mEnabled;
    private void Start()
    {
        mCanvasGroup = GetComponent<CanvasGroup>();
        // Each non-null player car gets its own crash subscription, and mEnabled is never reset.
        GameSceneManager.Active.playerCar.Where(player => player != null).Subscribe(player =>
        {
            player.car.HasCrashedRP.Where(crash => crash).Select(x => x).Subscribe(_ =>
            {
                mEnabled = true;
            }).AddTo(this);
        }).AddTo(this);        
    }

    private void Update()
    {
        if (!mEnabled)
        {
            return;
        }

        if (mCanvasGroup == null)
        {
            return;
        }

        // PingPong sweeps alpha from 0 to 1 and back every two seconds, so at 1.5 s it is 0.5.
        mCanvasGroup.alpha = Mathf.PingPong(Time.time, 1);
    }
}

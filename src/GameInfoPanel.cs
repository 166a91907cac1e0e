/*
 * Shows the current run's crash damage and the running total, and fades every CanvasGroup under
 * canvasGroup from 0 to 1 over ksBlendInDuration whenever it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameInfoPanel : MonoBehaviour
{
    public GameObject canvasGroup;

    public Text damageCausedLabel;
    public Text damageTotalLabel;

    private CanvasGroup[]    mCanvasGroups;

    public static float ksBlendInDuration = 0.5f;

    private float mStartTime;

    void Awake()
    {
        // Falls back to this object when no root is assigned.
        if (canvasGroup == null)
            canvasGroup = gameObject;

        mCanvasGroups = canvasGroup.GetComponentsInChildren<CanvasGroup>();
    }

    void UpdateValues()
    {
        long damageCaused = 0;
        long damageTotal = PlayerData.Instance.TotalCrashValue.TotalValue;

        PlayerCar car = PlayerCar.active;
        if (car != null)
        {
            damageCaused = (long)car.damageCaused.Value;

            // The run's damage is added to the stored total only while the game is not over.
            if( !GameSceneManager.GameOver )
                damageTotal += damageCaused;
        }

        damageCausedLabel.text  = string.Format("$ {0:#,0}", damageCaused);
        damageTotalLabel.text   = string.Format("$ {0:#,0}", damageTotal);
    }

    void OnEnable()
    {
        mStartTime = Time.realtimeSinceStartup;

        for (int ii = 0; ii < mCanvasGroups.Length; ++ii)
            mCanvasGroups[ii].alpha = 0.0f;

        // The labels are filled once per enable, not every frame.
        UpdateValues();
    }

    void Update()
    {
        // Uses realtime, so the fade runs even at timeScale 0; 0.25 s in gives alpha 0.5.
        float f =(Time.realtimeSinceStartup - mStartTime) / ksBlendInDuration;
        if (f > 1.0f)
            f = 1.0f;

        for (int ii = 0; ii < mCanvasGroups.Length; ++ii)
        {
            mCanvasGroups[ii].alpha = f;
        }
    }
}

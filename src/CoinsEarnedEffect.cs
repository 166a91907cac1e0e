/*
 * Shows a pooled popup for coins earned. ShowEffect resets the popup's position and scale, then
 * picks the big or small effect by comparing the amount with a threshold. It sets that effect's
 * text, restarts it and plays an optional sound. Update then watches the chosen effect's Animator.
 * Once the first layer's normalized time reaches 1, it despawns this object back to the Text pool
 * and hides both effects.
 */
using UnityEngine;
using PathologicalGames;
using UnityEngine.UI;

public class CoinsEarnedEffect : MonoBehaviour
{
    public GameObject smallEffect;
    public GameObject bigEffect;
    public Text smallText;
    public Text bigText;

    public int bigSmallEffectThreshold = 50;

    public string smallCoinsEarnedEffectID = "SmallCoinsEarnedEffect";
    public string bigCoinsEarnedEffectID = "BigCoinsEarnedEffect";

    private Transform mTransform;
    
    private Animator mAnim;

    public void Awake()
    {
        mTransform = this.transform;
    }

	public void ShowEffect(int earnedAmount)
	{		
        RectTransform rTransform = this.GetComponent<RectTransform>();
        rTransform.localPosition = Vector3.zero;
        rTransform.localScale = Vector3.one;

        // An amount equal to the threshold counts as big: with 50, 50 coins use the big effect and
        // 49 the small one.
        if(earnedAmount >= bigSmallEffectThreshold)
        {
            if(bigEffect != null && bigText != null)
            {
                bigText.text = "" + earnedAmount;
                // Deactivating before activating restarts the effect's animation even if it was
                // already showing.
                bigEffect.SetActive(false);
                bigEffect.SetActive(true);
                mAnim = bigEffect.GetComponent<Animator>();

                if (!string.IsNullOrEmpty(bigCoinsEarnedEffectID))
                {
                    AudioController.Play(bigCoinsEarnedEffectID);
                }
            }
        }
        else
        {
            if (smallEffect != null && smallText != null)
            {
                smallText.text = "" + earnedAmount;
                smallEffect.SetActive(false);
                smallEffect.SetActive(true);
                mAnim = smallEffect.GetComponent<Animator>();

                if (!string.IsNullOrEmpty(smallCoinsEarnedEffectID))
                {
                    AudioController.Play(smallCoinsEarnedEffectID);
                }
            }
        }
	}
    
    public void Update()
    {
        if(mAnim != null)
        {
            if(mAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                Debug.Log("Trying to despawn");
                PoolManager.Pools["Text"].Despawn(mTransform);
                smallEffect.SetActive(false);
                bigEffect.SetActive(false);
            }
        }
    }
}

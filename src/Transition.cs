/*
 * Drives a screen transition Animator that runs in unscaled time until Continue switches it to
 * normal time and fires Ready. OnStateEnter runs onFadeToBlack on Black and onComplete on Idle,
 * clearing each after its call. On Idle it also deactivates the object if disableOnComplete is
 * set.
 */
using System;
using UnityEngine;

[RequireComponent(typeof (Animator))]
public class Transition : MonoBehaviour
{
    public Action onFadeToBlack;
    public Action onComplete;
    public bool disableOnComplete = true;

    void OnEnable()
    {
        GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    void OnStateEnter(string stateName)
    {
        if (stateName == "Black")
        {
            if (onFadeToBlack != null)
            {
                onFadeToBlack();
                onFadeToBlack = null;
            }
        }
        else if (stateName == "Idle")
        {
            if (onComplete != null)
            {
                onComplete();
                onComplete = null;
            }

            if (disableOnComplete)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void Continue()
    {
        GetComponent<Animator>().updateMode = AnimatorUpdateMode.Normal;
        GetComponent<Animator>().SetTrigger("Ready");
    }

    public void SetSkipToBlack(bool skipToBlack)
    {
        // Resetting first clears a trigger left over from an earlier call, so passing false
        // cancels a pending skip.
        GetComponent<Animator>().ResetTrigger("SkipToBlack");
        if (skipToBlack)
        {
            GetComponent<Animator>().SetTrigger("SkipToBlack");
        }
    }
}

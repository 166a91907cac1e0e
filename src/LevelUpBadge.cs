/*
 * PlayOnce shows a level-up badge with the given text by activating it. When
 * AchievementAnimFinished is called, the badge hides and invokes every callback added through
 * SetCallback.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUpBadge : MonoBehaviour
{
    public delegate void OnFinished();
    private OnFinished ResumeExecution = null;

    public Text LevelUpText;

    public void SetCallback(OnFinished callback)
    {
        ResumeExecution += callback;
    }

    public void RemoveCallback(OnFinished callback)
    {
        ResumeExecution -= callback;
    }

    public void PlayOnce(string newLevel)
    {
        LevelUpText.text = newLevel;

        this.gameObject.SetActive(true);
    }

    public void AchievementAnimFinished()
    {
        this.gameObject.SetActive(false);
        ResumeExecution();
    }
}

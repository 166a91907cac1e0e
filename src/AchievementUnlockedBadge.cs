/*
 * Shows an achievement icon by activating the badge; AchievementAnimFinished hides it and invokes
 * the registered callbacks so waiting callers can continue.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementUnlockedBadge : MonoBehaviour 
{
    public Image AchievementIcon;
	
	public delegate void OnFinished();
	private OnFinished ResumeExecution;

	public void SetCallback(OnFinished callback)
	{
		// Callbacks accumulate, so registering the same one twice invokes it twice.
		ResumeExecution += callback;
	}

	public void RemoveCallback(OnFinished callback)
	{
		ResumeExecution -= callback;
	}

	public void PlayOnce(Sprite achievementIcon)
    {
        AchievementIcon.sprite = achievementIcon;
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Hides the badge first, then resumes every registered caller, if any.
	/// </summary>
	public void AchievementAnimFinished()
	{
		gameObject.SetActive(false);
		if (ResumeExecution != null)
			ResumeExecution();
	}
}

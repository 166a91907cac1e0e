using UnityEngine;

/// <summary>
/// Starts loading the first real scene from the splash scene; the splash animation reads the
/// progress to finish in time.
/// </summary>
public class Preloader : MonoBehaviour
{
	[SerializeField]
	private string m_SceneName = string.Empty;

	static AsyncOperation msLoading;

	/// <summary>
	/// 0 before loading starts, 1 once the scene has loaded.
	/// </summary>
	public static float LoadingProgress
	{
		get { return msLoading == null ? 0f : msLoading.progress; }
	}

	void Start()
	{
		msLoading = Application.LoadLevelAsync(m_SceneName);
	}
}

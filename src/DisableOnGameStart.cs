/*
 * Deactivates this game object whenever the current scene manager raises OnGameStart.
 */
using UnityEngine;

using UniRx;

public class DisableOnGameStart : MonoBehaviour
{
	void Awake()
	{
		GameSceneManager.Instance.Select(manager => manager.OnGameStart).Switch().Subscribe(_ =>
		{
			gameObject.SetActive(false);
		}).AddTo(this);
	}

}

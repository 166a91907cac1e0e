/*
 * On start, wipes all player values, reloads the session's player data, then loads the menu.
 */
using UnityEngine;

public class GameResetScene : MonoBehaviour
{
	public static readonly string kSceneName = "GameReset";
	
	void Start ()
	{		
		PlayerData.Instance.ResetAllValues();
		GameSession.ReloadPlayerData();
		
        SingletonDataObject<GameDataManager>.Active.LaunchMenu();
	}
}

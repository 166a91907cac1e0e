/*
 * Three game phases, PreGame, Playing and GameOver, with implicit values 0 to 2, so PreGame is the
 * default.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UniRx;

public enum GameState
{
	PreGame,
	Playing,
	GameOver
}

/*
 * Binds the coin total and the dynamite count to two Text fields; AddTo ends each subscription
 * when its Text is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UIPresenter : MonoBehaviour {
        
    public Text CoinDisplay;
    public Text DynamiteDisplay;

	void Start () {
        PlayerData.Instance.Coins.Total.SubscribeToText(CoinDisplay).AddTo(CoinDisplay);
        PlayerData.Instance.Dynamite.CountAsObservable.SubscribeToText(DynamiteDisplay).AddTo(DynamiteDisplay);
	}
}

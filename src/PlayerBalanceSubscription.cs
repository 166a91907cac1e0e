/*
 * Shows the player's balance for statsKey in the Text on this object and rewrites it each time the
 * balance observable emits, until the component is destroyed.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class PlayerBalanceSubscription : MonoBehaviour
{
    public string statsKey;

	public string formatString = "{0:#,0}";
	
    void Start()
    {
        Text text = GetComponent<Text>();

        // With an empty key nothing is subscribed and the text stays as authored.
        if (text != null && !string.IsNullOrEmpty(statsKey))
        {
			PlayerData.Instance.GetBalance(statsKey)
				.Subscribe(v =>
				{
					text.text = string.Format(formatString, v);
				})
				.AddTo(this);
        }
    }
}

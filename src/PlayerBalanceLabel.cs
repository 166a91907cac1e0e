/*
 * Shows the player balance for the given key in a Text, storing each pushed balance and writing
 * the text in Update only when it changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(Text))]
public class PlayerBalanceLabel : MonoBehaviour
{
    long mValue = 0;
    long mNewValue = 0;

    string mValueString;

    Text mText;

    public string key;

    void Start()
    {
        PlayerData.Instance.GetBalance(key).Subscribe(balance =>
        {
            mNewValue = balance;
        }).AddTo(this);
    }
    void Update()
    {
        if (key == null)
        {
            return;
        }

        long newValue = mNewValue;
        // mValueString is null on the first run, so 0 is written before any balance arrives. A
        // later balance of 250 then differs from mValue 0 and replaces the text.
        if (mValueString == null || newValue != mValue)
        {
            mValue = newValue;
            mValueString = newValue.ToString();

            if (mText == null)
            {
                mText = this.GetComponent<Text>();
            }

            mText.text = mValueString;
        }
    }
}

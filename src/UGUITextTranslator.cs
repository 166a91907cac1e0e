/*
 * Once at start, replaces the sibling Text with what l() returns.
 */
using UnityEngine.UI;
using UnityEngine;

public class UGUITextTranslator : MonoBehaviour {

	void Start () {
		var textC = GetComponent<Text>();
		if (textC != null)
			textC.text = textC.text.l();
	}
}

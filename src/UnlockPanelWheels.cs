using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(UnlockPanel))]
public class UnlockPanelWheels : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
}

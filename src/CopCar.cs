using UnityEngine;

/// <summary>
/// The police car's action. It sounds the siren while the lights H1..H5 flash in turn, each lit for
/// duration seconds, until the car crashes. A tap sounds the horn.
/// Hackervan adds this to a taken-over police car, fills the fields and calls Awake again.
/// </summary>
public class CopCar : MonoBehaviour
{
	public AudioSource siren;
	public AudioSource honk;
	public GameObject h1;
	public GameObject h2;
	public GameObject h3;
	public GameObject h4;
	public GameObject h5;
	public float duration = 0.1f;

	private Car mCar;
	private PlayerCar mPlayerCar;
	private GameObject[] mLights;
	private int mLight;
	private float mLightTime;
	private bool mSirenOn;

	public void Awake()
	{
		mCar = GetComponent<Car>();
		mPlayerCar = GetComponent<PlayerCar>();
		mLights = new GameObject[] { h1, h2, h3, h4, h5 };
		mSirenOn = false;
		ShowLight(-1);

		if (mPlayerCar != null)
			mPlayerCar.hasAction.Value = true;
	}

	void DoAction()
	{
		StartSiren();
	}

	void HandleDoubleTap()
	{
		StartSiren();
	}

	void OnSwipeUp()
	{
		StartSiren();
	}

	void HandleTap()
	{
		if (honk != null && mCar != null && !mCar.HasCrashed)
			honk.Play();
	}

	void OnCrashed()
	{
		StopSiren();
	}

	void StartSiren()
	{
		if (mCar == null || mPlayerCar == null || mCar.HasCrashed || mSirenOn || !GameSceneManager.GameStarted)
			return;

		mSirenOn = true;
		mLight = 0;
		mLightTime = 0f;
		ShowLight(mLight);
		if (siren != null)
			siren.Play();
		mPlayerCar.hasAction.Value = false;
	}

	void StopSiren()
	{
		if (!mSirenOn)
			return;

		mSirenOn = false;
		ShowLight(-1);
		if (siren != null)
			siren.Stop();
	}

	void Update()
	{
		if (!mSirenOn)
			return;

		mLightTime += Time.deltaTime;
		if (mLightTime >= duration)
		{
			mLightTime = 0f;
			mLight = (mLight + 1) % mLights.Length;
			ShowLight(mLight);
		}
	}

	/// <summary>
	/// Lights only the light at index; -1 switches all off.
	/// </summary>
	void ShowLight(int index)
	{
		for (int i = 0; i < mLights.Length; i++)
		{
			if (mLights[i] != null)
				mLights[i].SetActive(i == index);
		}
	}
}

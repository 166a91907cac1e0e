using UnityEngine;

/// <summary>
/// The police car's action. It sounds the siren for sirenTime seconds while the lights H1..H5 flash
/// in turn, each lit for duration seconds; meanwhile the car ahead in the player's lane moves a lane
/// out of the way, and each car that does counts as a police escape. A tap sounds the horn.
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
	public float sirenTime = 5f;
	/// <summary>
	/// Gap ahead within which a car makes way.
	/// </summary>
	public float clearDistance = 40f;

	private Car mCar;
	private PlayerCar mPlayerCar;
	private GameObject[] mLights;
	private int mLight;
	private float mLightTime;
	private bool mSirenOn;
	private float mSirenLeft;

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
		mSirenLeft = sirenTime;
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
		if (mPlayerCar != null && !mCar.HasCrashed)
			mPlayerCar.hasAction.Value = true;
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

		ClearLane();

		mSirenLeft -= Time.deltaTime;
		if (mSirenLeft <= 0f)
			StopSiren();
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

	/// <summary>
	/// The car ahead in the player's lane moves one lane further from the centre, or back towards it
	/// from the outer lane, if that lane is free next to it. Trucks keep their lane.
	/// </summary>
	void ClearLane()
	{
		Autobahn autobahn = mCar.Autobahn;
		if (autobahn == null || mCar.ChangingLane != Car.LaneChangeDirection.None)
			return;

		Lane lane = autobahn.GetLane(mCar.Lane);
		if (lane == null)
			return;

		Car ahead = lane.GetNextCar(mCar.BahnPosition);
		if (ahead == null || ahead.HasCrashed || ahead.ChangingLane != Car.LaneChangeDirection.None || ahead.GetComponent<Truck>() != null)
			return;
		if (ahead.BahnPosition - ahead.length * 0.5f - mCar.BahnPosition > clearDistance)
			return;

		int side = ahead.Lane > 0 ? 1 : -1;
		int target = Mathf.Abs(ahead.Lane) < 3 ? ahead.Lane + side : ahead.Lane - side;
		Lane targetLane = autobahn.GetLane(target);
		if (targetLane == null || targetLane.HasCarInRange(ahead.BahnPosition - ahead.length, ahead.BahnPosition + ahead.length))
			return;

		ahead.ChangeLane(target - ahead.Lane);
		mPlayerCar.policeEscape.Value++;
	}
}

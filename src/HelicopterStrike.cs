/*
 * Runs a helicopter that starts at the far end of the first active road part and flies along the
 * road faster than the player, firing homing rockets at cars. Each shot goes to the first of three
 * neighbouring lanes with a car far enough ahead. The last car fired at is remembered per lane, so
 * later shots move on to new cars.
 */
using UnityEngine;

public class HelicopterStrike : MonoBehaviour
{
    public float speed = 50;
    public float altitude = 20;
	public float minDistanceToTarget = 25;
	public float minDistanceToTargetOncomingLane = 100;
    public float cooldown = 0.5f;

    [SerializeField]
    private Transform[] m_RocketSilos;
    [SerializeField]
    private Rocket m_RocketPrefab;
    [SerializeField]
    private string m_RocketLaunchAudioId;

    private float mBahnPosition;
    private int mSiloIdx;

    private Autobahn mAutobahn;
    private AutobahnPart mAutobahnPart;
    private float mCoolDown;
    private float mSpeed;
    private int mLane = 2;


    private Car[] mLastTargets = new Car[3];

    void Start()
    {
        mAutobahn = GameSceneManager.Active.autobahn;

        mBahnPosition = mAutobahn.FirstActivePart.Start + mAutobahn.FirstActivePart.Length;
        UpdatePosition();

        // Fixed at spawn from the player's speed at that moment.
        mSpeed = PlayerCar.active.car.speed + speed;

        // 2 on the player's side of zero, else -2; it sets the flight lane and the three target
        // lanes.
        if (PlayerCar.active.car.Lane >= 0)
        {
            mLane = 2;
        }
        else
        {
            mLane = -2;
        }

        for (int i = 0; i < mLastTargets.Length; ++i)
        {
            mLastTargets[i] = null;
        }
    }

    void UpdatePosition()
    {
		mAutobahnPart = mAutobahn.GetPart (mBahnPosition, mAutobahnPart);
		if (mAutobahnPart == null || mAutobahnPart.dummy) {
			Destroy (gameObject);
			return;
		}

		Vector3 pos = mAutobahnPart.GetCarPosition (mBahnPosition, mLane);
		pos.y = altitude;
		transform.position = pos;
		transform.rotation = mAutobahnPart.GetCarRotation(mBahnPosition) * Quaternion.Euler(0, 180, 0);
    }

    void Update()
    {
        mBahnPosition += TimeManager.deltaTime * mSpeed;
        
        UpdatePosition();

        mCoolDown -= Time.deltaTime;

        if (mCoolDown > 0)
        {
            return;
        }

        // No rockets until the helicopter has reached or passed the player's road position.
        if (mBahnPosition < PlayerCar.active.car.BahnPosition)
        {
            return;
        }
            
		for (int i = 0; i < 3; ++i) {
			// Lanes mLane-1 to mLane+1, e.g. 1, 2 and 3 for mLane 2.
			Lane lane = mAutobahn.GetLane(mLane-1 + i);
			if (lane == null)
				continue;

			// Lanes below zero use the larger oncoming-lane distance.
			float minBahnPosition = mBahnPosition + (mLane < 0 ? minDistanceToTargetOncomingLane : minDistanceToTarget);
			if (mLastTargets [i] != null && mLastTargets [i].BahnPosition > minBahnPosition)
				minBahnPosition = mLastTargets [i].BahnPosition;
			
	        Lane.CarEntry target = lane.GetNext(minBahnPosition);
	        // Skipping the car last fired at in this lane keeps two rockets off one car.
	        if (target != null && mLastTargets[i] != null && mLastTargets[i] == target.Car)
	        {
	            target = target.Next;
	        }

	        if (target != null)
	        {
	            Vector3 pos = m_RocketSilos[mSiloIdx].position;
	            // The extra half turn undoes the helicopter's flipped rotation.
	            Rocket rocket = Instantiate(m_RocketPrefab, pos, transform.rotation * Quaternion.Euler(0, 180, 0));
	            if (!string.IsNullOrEmpty(m_RocketLaunchAudioId))
	            {
	                AudioController.Play(m_RocketLaunchAudioId, pos);
	            }
	            rocket.target = target.Car.transform;
	            mLastTargets[i] = target.Car;

	            mCoolDown = cooldown;
	            mSiloIdx = (mSiloIdx + 1) % m_RocketSilos.Length;
	            // One rocket per cooldown, with the silos used in turn.
	            break;
	        }
		}
    }
}

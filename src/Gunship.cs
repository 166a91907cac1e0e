/*
 * Drives a gunship that spawns behind the player car and flies along the road until it catches up.
 * It then holds the player's road position and fires at the nearest car for a limited strike time.
 * Update advances the road distance mBahnPosition, and UpdatePosition turns it into a world pose,
 * destroying the object where no usable road part exists. When the strike ends or the player
 * crashes, the clamp is released and the gunship flies on ahead until it runs out of road parts.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gunship : MonoBehaviour
{
    /// <summary>
    /// Added to the player's road position at spawn; the default -10 starts the gunship 10 units
    /// behind.
    /// </summary>
    public float spawnOffset = -10;
    public float speed = 50;
    public float altitude = 20;
	public float minDistanceToTarget = 25;
	public float minDistanceToTargetOncomingLane = 100;
    public float coolDown = 0.15f;

    /// <summary>
    /// Seconds of firing, counted down only after mReachedPlayer is set.
    /// </summary>
    public float strikeDuration = 10;

    [SerializeField]
    private Transform[] m_MachineGuns;
    [SerializeField]
    private GameObject m_MachineGunEffect;
    [SerializeField]
    private Transform m_BulletLine;
    [SerializeField]
    private Explosion m_GunImpactExplosion;
    [SerializeField]
    private float m_GunImpactDamage;
    [SerializeField]
    private AudioSource m_MachineGunAudioSource;

    private Vector2 mAimTarget;
    private Car mLastTarget;

    private RaycastHit[] mHitBuffer = new RaycastHit[8];

    private float mBahnPosition;
    private int mSiloIdx;
    private int mGunIdx;

    private Autobahn mAutobahn;
    private AutobahnPart mAutobahnPart;
    private float mCoolDown;
    private float mStrikeTime;
    private bool mReachedPlayer;
    private int mLane = 2;


    void Start()
    {
        mAutobahn = GameSceneManager.Active.autobahn;

        mBahnPosition = PlayerCar.active.car.BahnPosition + spawnOffset;
        UpdatePosition();

        mStrikeTime = strikeDuration;
        mReachedPlayer = false;

        if (m_MachineGunAudioSource != null)
        {
            m_MachineGunAudioSource.loop = true;
        }

        if (PlayerCar.active.car.Lane >= 0)
        {
            mLane = 2;
        }
        else
        {
            mLane = -2;
        }
    }

    void OnDisable()
    {
        if (m_MachineGunAudioSource != null)
        {
            m_MachineGunAudioSource.Stop();
        }
    }

    void UpdatePosition()
    {
        mAutobahnPart = mAutobahn.GetPart(mBahnPosition, mAutobahnPart);
        if (mAutobahnPart == null || mAutobahnPart.dummy)
        {
            // No road part, or a dummy one, at this distance ends the gunship.
            Destroy(gameObject);
            return;
        }

        Vector3 pos = mAutobahnPart.GetCarPosition(mBahnPosition, 0);
        pos.y = altitude;
        transform.position = pos;
        // Placed on lane offset 0 at a fixed height and turned half round about Y relative to the
        // road's car rotation.
        transform.rotation = mAutobahnPart.GetCarRotation(mBahnPosition) * Quaternion.Euler(0, 180, 0);
    }

    void Update()
    {
        mBahnPosition += TimeManager.deltaTime * speed;

        if (mReachedPlayer)
        {
            mStrikeTime -= Time.deltaTime;

            if (PlayerCar.active.car.HasCrashed)
            {
                // A crashed player ends the strike at once.
                mStrikeTime = 0;
            }
        }

        if (mStrikeTime > 0 && mBahnPosition > PlayerCar.active.car.BahnPosition)
        {
            // Clamping keeps the gunship level with the player while the strike lasts; the first
            // clamp starts the looping gun audio.
            mBahnPosition = PlayerCar.active.car.BahnPosition;

            if(!mReachedPlayer)
            {
                if (m_MachineGunAudioSource != null)
                {
                    m_MachineGunAudioSource.Play();
                }

                mReachedPlayer = true;
            }
        }

        UpdatePosition();

        if (mReachedPlayer && mStrikeTime > 0)
        {
            Vector3 gunMountPos = transform.position;

            mCoolDown -= Time.deltaTime;

            if (mCoolDown <= 0)
            {
                // The last target is kept unless some lane's next car is nearer, compared by
                // squared distance.
                Car target = mLastTarget;
                float targetDistSq;

                if (target != null)
                {
                    Vector3 diff = target.transform.position - gunMountPos;
                    targetDistSq = diff.sqrMagnitude;
                }
                else
                {
                    targetDistSq = float.PositiveInfinity;
                }

                // Lanes -3 to 3 are scanned, taking in each the next car from the gunship's road
                // position.
                for (int i = -3; i <= 3; ++i)
                {
                    Lane lane = mAutobahn.GetLane(i);
                    if (lane == null)
                        continue;

                    Car t = lane.GetNextCar(mBahnPosition);
                    if (t == null)
                        continue;

                    float tDistSq = (t.transform.position - gunMountPos).sqrMagnitude;
                    if (target == null || tDistSq < targetDistSq)
                    {
                        target = t;
                        targetDistSq = tDistSq;
                    }
                }

                if (target != null)
                {
                    // Only cars not yet crashed get CrashByExplosion; crashed ones still get the
                    // impact effect.
                    if (!target.HasCrashed)
                    {
                        target.CrashByExplosion(m_GunImpactDamage);
                    }

                    mGunIdx = (mGunIdx + 1) % m_MachineGuns.Length;
                    // Adding rather than resetting keeps the fire rate steady: a cooldown of -0.02
                    // becomes 0.13 with coolDown 0.15.
                    mCoolDown += coolDown;

                    Vector3 contactPoint = target.transform.position;
                    // The ray ends at the target's distance, so the effect lands on the first
                    // surface between gun and car, or at the car if nothing is hit.
                    int hitCount = Physics.RaycastNonAlloc(new Ray(gunMountPos, target.transform.position - gunMountPos), mHitBuffer, Mathf.Sqrt(targetDistSq), Physics.AllLayers, QueryTriggerInteraction.Ignore);
                    // The buffer holds the hits in no guaranteed order: the nearest is the first surface.
                    int nearest = 0;
                    for (int h = 1; h < hitCount; h++)
                    {
                        if (mHitBuffer[h].distance < mHitBuffer[nearest].distance)
                            nearest = h;
                    }
                    if (hitCount > 0)
                        contactPoint = mHitBuffer[nearest].point;

                    m_GunImpactExplosion.ExplodeAt(contactPoint, 1f);

                    mLastTarget = target;
                }
                else
                {
                    // With no car found, the cooldown is held at 0 so idle time does not bank
                    // extra shots.
                    mCoolDown = 0;
                }
            }
        }

        if (mStrikeTime <= 0)
        {
            if (m_MachineGunAudioSource != null)
            {
                // With looping off, the current gun sound plays to its end and then stops.
                m_MachineGunAudioSource.loop = false;
            }
        }
    }
}

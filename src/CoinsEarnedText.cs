/*
 * Floating "+ N" label: Init sets the text, shifts the coin icon right for wider numbers and
 * records a transform to follow. LateUpdate follows that transform for followTime seconds, turns
 * the label toward the camera every frame, and returns it to the "Text" pool after lifeTime.
 */
using UnityEngine;
using PathologicalGames;

public class CoinsEarnedText : MonoBehaviour {

    public Transform coin;
    public EasyFontTextMesh text;
    private float mCoinOffsetX;
    public float coinOffsetExtra;
    private Transform mTransform;

    public float followTime = 2.0f;
    public float lifeTime = 3.0f;
	
    private float mTime = 0.0f;
    private Transform mFollowTransform;
    private Vector3 mFollowOffset = Vector3.zero;

    void Awake()
    {
        // Keeps the icon's authored x so each Init starts from it rather than from an earlier
        // shift.
        mCoinOffsetX = coin.localPosition.x;
        mTransform = transform;
    }

    public void Init( int coins, Transform follow, Vector3 offset )
    {
        text.Text = string.Format( "+ {0}", coins );
        float offset_x = mCoinOffsetX;

        // Each digit past the first, up to three digits, adds one coinOffsetExtra: 5 adds none, 42
        // adds one, 150 adds two.
        if( coins >= 10 )
        {
            offset_x += coinOffsetExtra;
        }
        if( coins >= 100 )
        {
            offset_x += coinOffsetExtra;
        }

        Vector3 coin_pos = coin.localPosition;
        coin_pos.x = offset_x;
        coin.localPosition = coin_pos;

        mFollowTransform = follow;
        mFollowOffset = offset;

        mTime = 0.0f;
    }

    void LateUpdate()
    {
        mTime += Time.deltaTime;

        if (mTime > lifeTime) 
        {
            PoolManager.Pools["Text"].Despawn(mTransform);
            return;
        }

        if (mTime < followTime && mFollowTransform != null) 
        {
            Vector3 pos = mFollowTransform.position + mFollowOffset;
            // The height comes from the offset alone, not from the followed object.
            pos.y = mFollowOffset.y;
            mTransform.position = pos;
        }

        Quaternion cam_rot = GameCamera.mainCameraTransform.rotation;
        mTransform.LookAt(mTransform.position + (cam_rot * Vector3.back), (cam_rot * Vector3.up));
    }

    void OnDespawned()
    {
        mFollowTransform = null;
        mFollowOffset = Vector3.zero;
        mTime = 0.0f;
    }

}

/*
 * Rotates this object's local orientation from head tracking. It eases yaw and pitch toward angles
 * worked out from the tracked head position, then clamps them to either the free or the locked
 * limits. Timing uses real time, so it keeps working when the time scale is zero. The rotation is
 * also copied to an optional perspective point.
 */
using UnityEngine;

public class CameraRotate : MonoBehaviour
{
    public bool locked = false;

    public Transform perspectivePoint;

    public float minimumX = -360F; //Kameradrehung unbeschränkt
    public float maximumX = 360F; //Kameradrehung unbeschränkt

    public float minimumY = -60F; //Kameradrehung nach unten begrenzt
    public float maximumY = 60F; //Kameradrehung nach oben begrenzt

    public float minimumLockedX = -0F;
    public float maximumLockedX = 0F;

    public float minimumLockedY = -0F;
    public float maximumLockedY = 0F;

    public float deviceTiltX = 45f;
    public float deviceTiltY = 45f;

    /// <summary>
    /// Current yaw and pitch in degrees; kept between frames and clamped every frame.
    /// </summary>
    public float rotationX = 0.0f;
    public float rotationY = 0.0f;

    private float smooth = 16f;
    private float tiltAngle = 90f;

    private void Update()
    {
        float t = Time.realtimeSinceStartup;
        float deltaTime = t - lastTime;
        lastTime = t;

        float minX = minimumX;
        float minY = minimumY;

        float maxX = maximumX;
        float maxY = maximumY;

        if (locked)
        {
            minX = minimumLockedX;
            minY = minimumLockedY;

            maxX = maximumLockedX;
            maxY = maximumLockedY;
        }

        // On the first frame lastTime is zero, so deltaTime is the time since startup; this cap
        // bounds it at one second.
        if (deltaTime > 1.0f)
        {
            deltaTime = 1.0f;
        }

        if (HeadTrackingReceiver.isAvailable && HeadTrackingReceiver.lastEvent != null && HeadTrackingReceiver.lastEvent.isTracking)
        {
            float maxAngle = 90f;
            float minFactor = 0.35f;
            // Tilt range per axis is the larger of the two limits, capped at 54° (0.6 × 90).
            float tiltX = Mathf.Min(Mathf.Max(-minX, maxX), 0.6f * maxAngle);
            float tiltY = Mathf.Min(Mathf.Max(-minY, maxY), 0.6f * maxAngle);
            // Scale for both the target angle and the easing speed, never below 0.35; free limits
            // of ±360 give 0.6, and locked limits of 0 give 0.35.
            float df = Mathf.Max(Mathf.Max(tiltX / maxAngle, tiltY / maxAngle), minFactor);
            // Angle of the head's offset as seen along the tracking z axis, negated and scaled.
            float rotTarX = -Mathf.Atan2(HeadTrackingReceiver.lastEvent.x, HeadTrackingReceiver.lastEvent.z) * Mathf.Rad2Deg * df;
            float rotTarY = -Mathf.Atan2(HeadTrackingReceiver.lastEvent.y, HeadTrackingReceiver.lastEvent.z) * Mathf.Rad2Deg * df;
            // The easing step is deltaTime·16·df, capped at 1; at 60 fps with df 0.6 it covers
            // about 16% of the gap per frame.
            rotationX = Mathf.Lerp(rotationX, rotTarX, Mathf.Min(deltaTime * smooth * df, 1f));
            rotationY = Mathf.Lerp(rotationY, rotTarY, Mathf.Min(deltaTime * smooth * df, 1f));
        }

        // Clamping runs even without tracking, so switching to locked limits applies at once.
        rotationX = ClampAngle(rotationX, minX, maxX);
        rotationY = ClampAngle(rotationY, minY, maxY);

        Quaternion yQuaternion = Quaternion.AngleAxis(rotationY, Vector3.left);
        Quaternion xQuaternion = Quaternion.AngleAxis(rotationX, Vector3.up);
        Quaternion q = yQuaternion * xQuaternion;

        transform.localRotation = q;

        if (perspectivePoint != null)
        {
            perspectivePoint.localRotation = q;

            Vector3 pos = perspectivePoint.localPosition + q * -perspectivePoint.localPosition;
        }
    }

    private static readonly float PEEK_ROTATION_SPEED = 150.0f;

    private float lastTime;

    /// <summary>
    /// The % operator keeps the sign, so the angle ends up inside (-360, 360) before clamping; 370
    /// with limits ±60 gives 10, and -400 gives -40.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        angle %= 360;
        if ((angle >= -360F) && (angle <= 360F))
        {
            if (angle < -360F)
            {
                angle += 360F;
            }
            if (angle > 360F)
            {
                angle -= 360F;
            }
        }
        return Mathf.Clamp(angle, min, max);
    }
}

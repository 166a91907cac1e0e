/*
 * After the player car crashes and a delay passes, lets touch drags and the A key rotate the
 * camera. The rotation goes through CameraRotate when one is present, and otherwise onto this
 * transform directly. Each touch pushes a deadline timeTillControllSwitch seconds ahead. While
 * that deadline is in the future, userOrientationControll is true; once it passes, the angles
 * reset to zero so the camera returns behind the car. Start wires up the crash subscription, and
 * Update does the rest each frame.
 */
using UnityEngine;
using UniRx;

public class UserCameraInput : MonoBehaviour
{

    public ReactiveProperty<bool> userOrientationControll =
        new ReactiveProperty<bool>(false);

    public float timeTillControllSwitch = 3.0f;

    float minMove = 15.0f;
    bool mListening = false;
    private Vector2 firstpoint;		//initial touch point
    private Vector2 secondpoint;	//current touch point
    float xAngle = 0.0f; //angle for axes x for rotation
    float yAngle = 0.0f;
    float xAngTemp = 0.0f; //temp variable for angle
    float yAngTemp = 0.0f;
    CameraRotate mCameraRotate;
    float mScriptControllTime = 0;

    public void Start()
    {
        // Each non-null player car gets a subscription to its crash flag, and every true value
        // starts listening and restamps crashTime.
        GameSceneManager.Active.playerCar.Where(playerCar => playerCar != null).Subscribe(
            playerCar =>
            {
                playerCar.car.HasCrashedRP.Where(crash => crash).Subscribe(
                    _ =>
                    {
                        mListening = true;
                        crashTime = Time.time;
                    }
                ).AddTo(this);
            }
        ).AddTo(this);

        xAngle = 0.0f;
        yAngle = 0.0f;
        mCameraRotate = GetComponent<CameraRotate>();
        mScriptControllTime = 0;
    }

    float crashTime = 0;

    public void Update()
    {
        // Input waits for a crash plus the delay; with the default of 3, a crash at 10 s enables
        // input at 13 s.
        if (!mListening || Time.time < crashTime + timeTillControllSwitch)
            return;
        userOrientationControll.Value = mScriptControllTime > Time.time;

        // Once no touch has renewed the deadline, both the rotation and the stored angles return
        // to zero.
        if (mScriptControllTime < Time.time)
        { //smoothly attach camera to rotation behind of car
            if (mCameraRotate != null)
            {
                mCameraRotate.rotationX = 0;
                mCameraRotate.rotationY = 0;
            }
            xAngle = 0.0f;
            yAngle = 0.0f;
            yAngTemp = 0.0f;
            xAngTemp = 0.0f;
        }

        // Runs on non-TV platforms and also on Apple TV.
        if (!GamePlatform.IsTV || GamePlatform.isAppleTV)//do not handle angle changing if tv
        {
            if (Input.touchCount > 0)
            {	//if there is any touch
                mScriptControllTime = Time.time + timeTillControllSwitch;

                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {// update of recent values
                    // A new drag begins; the current angles are saved as the base that the drag
                    // adds to.
                    firstpoint = Input.GetTouch(0).position;
                    xAngTemp = xAngle;
                    yAngTemp = yAngle;
                    userOrientationControll.Value = true;
                }
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {// data of move
                    secondpoint = Input.GetTouch(0).position;
                    Vector2 drag = secondpoint - firstpoint;
                    // Drags of 15 pixels or less are ignored (compared squared, against 225), but
                    // on Apple TV any nonzero drag counts.
                    if (drag.sqrMagnitude > minMove * minMove ||
                        (GamePlatform.isAppleTV && drag.sqrMagnitude > 0.0f))
                    {
                        // A full screen-width drag adds 180 degrees of yaw and a full-height drag
                        // adds 90 degrees of pitch; for example, 540 px on a 1080-wide screen adds
                        // 90.
                        xAngle = xAngTemp + (secondpoint.x - firstpoint.x)
                        * 180.0f / Screen.width;
                        yAngle = yAngTemp + (secondpoint.y - firstpoint.y)
                        * 90.0f / Screen.height;

                        if (mCameraRotate != null)
                        {
                            mCameraRotate.rotationX = xAngle;
                            mCameraRotate.rotationY = yAngle;
                        }
                        else
                        {
                            transform.rotation = Quaternion.Euler(yAngle, xAngle, 0.0f);//result the angle

                        }
                    }
                }
            }

            if (Input.GetKeyDown(KeyCode.A))
            {// turn left
                // Simulates a 20-pixel leftward drag from screen centre; on a 1080-wide screen,
                // xAngle becomes xAngTemp minus about 3.33 degrees, and yAngle stays at yAngTemp.
                firstpoint = new Vector2(Screen.width / 2, Screen.height / 2);
                secondpoint = new Vector2(Screen.width / 2 - 20, Screen.height / 2);
                xAngle = xAngTemp + (secondpoint.x - firstpoint.x)
                * 180.0f / Screen.width;
                yAngle = yAngTemp + (secondpoint.y - firstpoint.y)
                * 90.0f / Screen.height;
                if (mCameraRotate != null)
                {
                    mCameraRotate.rotationX = xAngle;
                    mCameraRotate.rotationY = yAngle;
                }
                else
                {
                    transform.rotation = Quaternion.Euler(yAngle, xAngle, 0.0f);//result the angle
                }
            }
        }
    }
}

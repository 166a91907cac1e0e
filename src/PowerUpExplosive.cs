/*
 * Self-destruct power-up. Adding it sets hasAction. The M key, TV controller input, or a DoAction,
 * double-tap or swipe-up message crashes the car at once and clears hasAction. On OnCrashed,
 * crashExplosion is spawned as a child of the car. mCooldown stays at 1 because nothing here
 * changes it.
 */
using UnityEngine;

public class PowerUpExplosive : MonoBehaviour, IPowerUp {
  private Car mCar;
  private PlayerCar mPlayerCar;
  private Rigidbody mRigidBody;
  private UniRx.ReactiveProperty<float> mCooldown = new UniRx.ReactiveProperty<float>(1f);

  public Explosion crashExplosion;

  public void AddToCar(Car car, PlayerCar playerCar, Rigidbody rigidBody) {
    mCar = car;
    mPlayerCar = playerCar;
    mRigidBody = rigidBody;
    mPlayerCar.hasAction.Value = true;
  }
  
  void Update() {
    if ((Input.GetKeyDown(KeyCode.M) || (GamePlatform.IsTV && 
        (InControl.InputManager.ActiveDevice.GetControl(InControl.InputControlType.Action1).WasPressed || 
        InControl.InputManager.ActiveDevice.GetControl(InControl.InputControlType.Action3).WasPressed ||
          Input.GetKeyDown(KeyCode.UpArrow) ||
          InControl.InputManager.ActiveControllerDevice.RightTrigger.WasPressed)))
        && !GameSceneManager.Paused) {
      DoAction();
    }
  }

  void DoAction() {
    mCar.Crash(0);
    // Clearing hasAction hides the HUD action button.
    mPlayerCar.hasAction.Value = false;
  }

  void HandleDoubleTap() {
    DoAction();
  }

  void OnSwipeUp() {
    DoAction();
  }

  void OnCrashed() {
    if (crashExplosion == null)
      return;
    Explosion explosion = Instantiate(crashExplosion, transform.position, Quaternion.identity);
    explosion.transform.parent = this.transform;
  }

  public UniRx.ReactiveProperty<float> GetCooldown() {
    return mCooldown;
  }

  public string GetName() {
    return "explosive";
  }
}

/*
 * Binds the in-game HUD to the current player car through UniRx streams. Once
 * GameSceneManager.Active.playerCar yields a non-null car, Start subscribes label, fill-image and
 * button updates to that car's reactive values and to PlayerData's dynamite count. Each
 * subscription is tied to this component with AddTo, so they end when the HUD is destroyed. The
 * HUD starts hidden and is revealed by the ScoredBahnPos stream once the game has started. The
 * action and dynamite click handlers act on PlayerCar.active and reach its components by message
 * name.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class PlayerHUD_uGUI : MonoBehaviour {
  public GameObject actionButton;
  public GameObject dynamiteButton;
  public GameObject SoundIceButton;
  public GameObject pauseButton;
  public CanvasGroup playerHUDCanvasGroup;
  /// <summary>
  /// Set in Awake and cleared in OnDestroy only while it still points at this HUD, so a replacement
  /// that woke earlier is not wiped.
  /// </summary>
  private static PlayerHUD_uGUI msInstance;
  public GameObject playerHUDInGame;
  public Text multiplicatorLabel;
  public Image multiplicatorThing;
  public Text coinsLabel;
  public Text dynamiteLabel;
  public Text scoreLabel;
  public GameObject rocketPanel;
  public Text rocketPanelText;
  public string damageFormatString = "{0:#,0}";
  public string multiplicatorFormatString = "{0:0.00}";

  public static PlayerHUD_uGUI Instance {
    get { return msInstance; }
  }

  void Awake() {
    msInstance = this;
  }

  void OnDestroy() {
    if (msInstance == this) {
      msInstance = null;
    }
  }

  void Start() {
    GameSceneManager.Active.playerCar.Where(player => player != null).Subscribe(player => {
      player.damageCaused.Where(_ => scoreLabel != null).Subscribe(_ => {
        scoreLabel.text = string.Format(damageFormatString, player.damageCaused.Value);
      }).AddTo(this);

      // The multiplier is floored to hundredths, and DistinctUntilChanged drops repeats, so the
      // label only redraws when that value moves; for example, 1.237 becomes 1.23.
      player.car.ScoredBahnPos.Where(_ => multiplicatorLabel != null).Select(_ => Mathf.Floor(player.DamageMultiplicator / 0.01f) * 0.01f).DistinctUntilChanged().Subscribe(damageMult => {
        float displayedMult = damageMult;
        // With a fill image, the label shows whole tenths and the image shows the hundredths
        // inside that tenth in ten steps: 1.23 gives a label of 1.2 and a fill of about 0.3.
        if (multiplicatorThing != null)
          displayedMult = Mathf.Floor(displayedMult / 0.1f) * 0.1f;
        multiplicatorLabel.text = string.Format(multiplicatorFormatString, displayedMult);

        if (multiplicatorThing != null) {
          float factor = 0.1f;
          int scale = 10;

          float fill = Mathf.Repeat(damageMult, factor) / factor;

          fill = Mathf.Floor(fill * scale) / scale;

          multiplicatorThing.fillAmount = fill;
        }

      }).AddTo(this);
      PlayerData.Instance.Dynamite.CountAsObservable.Where(_ => dynamiteLabel != null && dynamiteButton != null).Subscribe(dynamiteCount => {
        dynamiteLabel.text = dynamiteCount.ToString();
        dynamiteButton.SetActive(dynamiteCount > 0);
      }).AddTo(this);
      player.coinsCollectedRProp.Where(_ => coinsLabel != null).Subscribe(coins => {
        coinsLabel.text = coins.ToString();
      }).AddTo(this);
      player.car.HasCrashedRP.Where(_ => actionButton != null && dynamiteButton != null).Where(x => x).Subscribe(_ => {
        actionButton.SetActive(false);
        dynamiteButton.SetActive(PlayerData.Instance.Dynamite.Count > 0);
      }).AddTo(this);
      player.hasAction.Where(_ => dynamiteButton != null && actionButton != null).Subscribe(hasAction => {
        // The action button stays hidden while the dynamite button is shown, off the Autobahn,
        // after a crash and on TV.
        actionButton.SetActive(!dynamiteButton.activeSelf && player.car.Autobahn != null && hasAction == true && !player.car.HasCrashed && !GamePlatform.IsTV);
      }).AddTo(this);
      player.car.BahnPos.Where(_ => SoundIceButton != null).Subscribe(bahnPos => {
        // Shown only for an IceTruck that has moved past position zero in a started game with
        // sound on.
        SoundIceButton.SetActive(GameSceneManager.GameStarted && bahnPos > 0 && !GameSettings.Muted && !player.car.HasCrashed && player.GetComponent<IceTruck>() != null && !GamePlatform.IsTV);
      }).AddTo(this);

      // Fires only when the scored position turns positive or back again, not on every step.
      player.car.ScoredBahnPos.Where(_ => playerHUDInGame != null && playerHUDCanvasGroup != null).Select(x => x > 0).DistinctUntilChanged().Subscribe(_ => {
        if (GameSceneManager.GameStarted) {
          playerHUDInGame.SetActive(true);
          playerHUDCanvasGroup.alpha = 1f;
          playerHUDCanvasGroup.interactable = true;
        }

        // Pickup cars trade the action button for the dynamite button.
        bool IsPickup = player.GetComponent<Pickup>() != null;
        dynamiteButton.SetActive(IsPickup);
        actionButton.SetActive(player.hasAction.Value && !GamePlatform.IsTV && !IsPickup);
      }).AddTo(this);

      player.rocketsCollected.Subscribe(rocketsCollected => {
        // Hidden with none collected and once the required count is reached; otherwise 2 of 5
        // shows "2/5".
        if (rocketsCollected <= 0 || rocketsCollected >= PlayerCar.ksRocketsNeeded) {
          rocketPanel.SetActive(false);
        } else {
          rocketPanel.SetActive(true);
          rocketPanelText.text = $"{rocketsCollected}/{PlayerCar.ksRocketsNeeded}";
        }
      }).AddTo(this);
    }).AddTo(this);

    // Invisible and ignoring input until the ScoredBahnPos handler turns alpha and interactable
    // back on.
    playerHUDCanvasGroup.alpha = 0f;
    playerHUDCanvasGroup.interactable = false;
    pauseButton.SetActive(!GamePlatform.IsTV);
  }

  public void OnPauseButtonClicked() {
    PlayerCar player = PlayerCar.active;
    if (player != null && GameSceneManager.GameStarted) {
      GameSceneManager.Active.PauseGame();
    }
  }

  public void OnActionButtonClicked() {
    if (!PlayerCar.active.hasAction.Value)
      return;
    // Cleared before broadcasting so a second tap cannot repeat the action; BroadcastMessage
    // reaches DoAction on the car and its children, such as the boost or explosive power-up.
    PlayerCar.active.hasAction.Value = false;
    PlayerCar.active.BroadcastMessage("DoAction", SendMessageOptions.DontRequireReceiver);
  }

  public void OnDynamiteButtonClicked() {
    // A crashed car gets ExplodeTNT and a running car gets Explode; DontRequireReceiver lets a car
    // without the handler ignore it.
    if (PlayerCar.active.car.HasCrashed) {
      PlayerCar.active.SendMessage("ExplodeTNT", SendMessageOptions.DontRequireReceiver);
    }
    else {
      PlayerCar.active.SendMessage("Explode", SendMessageOptions.DontRequireReceiver);
    }
  }
}

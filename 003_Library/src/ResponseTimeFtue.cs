/*
 * First-time tutorial overlay for response-time training. Init wires a click handler onto the
 * panel. A tap destroys this screen and the ripple, then asks ResponseTimeTraining to show its
 * panel. The ripple is a prefab instance placed behind its siblings under the top HUD.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using WellaLor;

public class ResponseTimeFtue : PopupScreen {
  public static ResponseTimeFtue instance;

  [Space]
  [Header("PREFAB REFERENCES")]
  public GameObject rippleEffectPrefab;

  [Space]
  [Header("PUBLIC GAMEOBJECT REFERENCES")]
  public Image playerImage;
  public TMPro.TMP_Text nameLetter;
  [SerializeField]
  private GameObject panel;

  private GameObject rippleEffect;
  private GameObject screen;

  public GameObject Screen {
    get {
      return screen;
    }
  }

  private void Awake() {
    screen = gameObject;
  }

  public void Init() {
    AddCustomEventToThePanel(panel);
  }

  /// <summary>
  /// Needs an EventTrigger on the panel. Each call appends one more click entry, so calling Init
  /// twice runs the handler twice per tap.
  /// </summary>
  private void AddCustomEventToThePanel(GameObject panel) {
    EventTrigger trigger = panel.GetComponent<EventTrigger>();
    EventTrigger.Entry pointerClick = new EventTrigger.Entry();
    pointerClick.eventID = EventTriggerType.PointerClick;
    pointerClick.callback.AddListener((data) => {
      OnPointerClickDelegate((PointerEventData)data);
    });
    panel.GetComponent<EventTrigger>().triggers.Add(pointerClick);
  }

  private void OnPointerClickDelegate(PointerEventData data) {
    HideResponseTimeFtue();
    HideRippleEffect();
    ResponseTimeTraining.instance.ShowResponseTimePanel();
  }

  private void HideResponseTimeFtue() {
    if(screen != null) {
      screen.SetActive(false);
      Destroy(screen);
    }
  }

  public void ShowRippleEffect() {
    rippleEffect = Instantiate(rippleEffectPrefab, GameController.data.topHudParent.transform);
    // Moves the ripple under the first child of the first child of the HUD parent and makes it the
    // first sibling, so it draws behind that container's other children.
    rippleEffect.transform.SetParent(rippleEffect.transform.parent.GetChild(0).GetChild(0));
    rippleEffect.transform.SetAsFirstSibling();
    rippleEffect.SetActive(true);
  }

  public void HideRippleEffect() {
    if(rippleEffect != null) {
      rippleEffect.SetActive(false);
      Destroy(rippleEffect);
    }
  }

  /// <summary>
  /// Static, so it works without an instance: it starts the tutorial for the current game and
  /// notifies the topmost tweened screen.
  /// </summary>
  public static void PopupManagerAlternateCallback() {
    ResponseTimeTraining.instance.ShowRespTimeTrainingFtueForCurrentGame();
    PSScreenManager.GetTopMostTweenedScreen().OnPopupShownFromScreenManager(typeof(ResponseTimeFtue));
  }
}

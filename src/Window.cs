/*
 * Base window with a show and hide lifecycle announced through four events, plus a cancel event.
 * Show and Hide check shown, so repeated calls do nothing; Show can defer the real show behind a
 * 0.4-second unscaled tween, which Hide kills. The base ShowWindow and HideWindow finish at once,
 * while subclasses override them to animate and end in ShowWindowComplete or HideWindowComplete.
 * Completing a hide destroys the window through WindowsManager.
 */
using UnityEngine;
using DG.Tweening;

public class Window : MonoBehaviour {

  [HideInInspector]
  public bool closeOnClickOutside = true;

  public System.Action<Window> OnCancel;
  public System.Action<Window> OnShowStart;
  public System.Action<Window> OnShowComplete;
  public System.Action<Window> OnHideStart;
  public System.Action<Window> OnHideComplete;

  [HideInInspector]
  public string type = string.Empty;

  bool mShown = false;
  public bool shown {
    get { return mShown; }
    protected set { mShown = value; }
  }

  protected bool showWindowImmediate = false;
  protected bool showComplete = false;
  Tweener delayTween;
  float delayFactor = 0;
  
  protected virtual void Awake() {}
  protected virtual void Start() {}
  protected virtual void OnDestroy() {}
  
  /// <summary>
  /// Cancel fires only after the show has completed; closing additionally requires
  /// closeOnClickOutside.
  /// </summary>
  public virtual void OnOutsideClick() {
    if(showComplete) {
      DispatchOnCancel();
      if(closeOnClickOutside) {
        Close();  
      }
    }
  }

  protected void DispatchOnCancel() {
    if(OnCancel != null) {
      OnCancel(this);
    }
  }

  protected void DispatchOnShowStart() {
    if(OnShowStart != null) {
      OnShowStart(this);
    }
  }

  protected void DispatchOnShowComplete() {
    if(OnShowComplete != null) {
      OnShowComplete(this);
    }
  }

  protected void DispatchOnHideStart() {
    if(OnHideStart != null) {
      OnHideStart(this);
    }
  }

  protected void DispatchOnHideComplete() {
    if(OnHideComplete != null) {
      OnHideComplete(this);
    }
  }

  /// <summary>
  /// Goes through WindowsManager so the window also leaves the opened list, not only hides.
  /// </summary>
  public virtual void Close() {
    WindowsManager.HideWindow(this);
  }

  public void Show(bool immediate = false, bool deferred = false) {
    if(shown) {
      return;
    }
    // Set before any delay or animation, so shown is true during the deferred wait and false as
    // soon as hiding begins.
    shown = true;
    if(deferred) {
      showWindowImmediate = immediate;
      delayFactor = 0;
      // The tween of delayFactor serves only as a 0.4-second real-time timer before the show.
      delayTween = DOTween.To(() => { return delayFactor; }, x => delayFactor = x, 1, 0.4f).SetUpdate(true).OnComplete(DefferedShowWindow);
    }
    else {
      ShowWindow(immediate);
    }
  }

  public void Hide(bool immediate = false) {
    if(!shown) {
      return;
    }
    shown = false;
    if(delayTween != null) {
      delayTween.Kill();
      delayTween = null;
    }
    HideWindow(immediate);
  }

  void DefferedShowWindow() {
    delayTween = null;
    ShowWindow(showWindowImmediate);
  }

  protected virtual void ShowWindow(bool immediate = false) {
    DispatchOnShowStart();
    gameObject.SetActive(true);
    ShowWindowComplete();
  }

  protected virtual void ShowWindowComplete() {
    showComplete = true;
    DispatchOnShowComplete();
  }

  protected virtual void HideWindow(bool immediate = false) {
    showComplete = false;
    DispatchOnHideStart();
    HideWindowComplete();
  }

  protected virtual void HideWindowComplete() {
    DispatchOnHideComplete();
    WindowsManager.DestroyWindow(this);
  }

}

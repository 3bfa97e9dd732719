/*
 * Uses a transparent Graphic as a touch sensor: whenever the canvas tests a raycast against it,
 * the injected TouchDetector's ScreenTouched subject emits true, and the test returns false so the
 * pointer passes through to elements below.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class TouchDetector
{
  public Subject<bool> ScreenTouched = new Subject<bool>();
  public TouchDetector()
  {

  }
}

public class TouchDetectorManager : Graphic, ICanvasRaycastFilter
{
  [Zenject.Inject] TouchDetector touchDetector;

  public void OnEnable()
  {
    base.OnEnable();
    this.color = Color.clear;
  }

  #region ICanvasRaycastFilter implementation

  public virtual bool IsInteractable()
  {
    return true;
  }

  public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
  {
    if (this.touchDetector != null)
    {
      this.touchDetector.ScreenTouched.OnNext(true);
    }
    return false;
  }
  #endregion

}

/*
 * Transparent Graphic whose raycast filter accepts every point, so its area catches pointer events
 * while staying invisible.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class Touchable : Graphic, ICanvasRaycastFilter {

  public void OnEnable() {
    base.OnEnable();
    this.color = Color.clear;
  }

  public virtual bool IsInteractable() {
    return true;
  }

  public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) {
    return true;
  }
}

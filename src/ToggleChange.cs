/*
 * Invokes OnChange on each click of the Toggle while its isOn equals fireWhenToggledOn; the
 * subscription is disposed together with this component.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;
using UniRx;
using UniRx.Triggers;


[RequireComponent(typeof (Toggle))]
public class ToggleChange : MonoBehaviour {

  public bool fireWhenToggledOn = true;
  public UnityEvent OnChange = new UnityEvent();

  public void Awake() {
    var toggle = GetComponent<Toggle>();
    toggle.OnPointerClickAsObservable()
     .Where(_ => toggle.isOn == fireWhenToggledOn)
     .Subscribe(_ => {
      OnChange.Invoke();
    })
    .AddTo(this);
  }
}

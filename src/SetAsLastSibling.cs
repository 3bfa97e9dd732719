/*
 * Every frame moves this transform last among its siblings, so UI draws it on top.
 */
using UnityEngine;

public class SetAsLastSibling : MonoBehaviour {
  
  protected void Update() {
    transform.SetAsLastSibling();
  }

}

using UnityEngine;

/// <summary>
/// Moves this object to the first touch while it begins or moves; it stays put otherwise.
/// </summary>
public class SickleMove : MonoBehaviour {

  private Vector3 m_pos;

  // Use this for initialization
  void Start () {
    m_pos = new Vector3();   
  }
  
  // Update is called once per frame
  void Update () {
    if (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Moved))
    {
      // World position from the main camera; z comes from the camera plane, not the object.
      m_pos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
    }

    transform.position = m_pos;
  }
}

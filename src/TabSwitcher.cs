/*
 * Hides every entry in Tabs, then shows the chosen tab, even one outside Tabs.
 */
using UnityEngine;

public class TabSwitcher : MonoBehaviour {
  public GameObject[] Tabs;

  public void ActivateTab(GameObject tab) {
    foreach (var item in Tabs) {
      item.SetActive(false) ;
    }
    tab.SetActive(true);
  }
}

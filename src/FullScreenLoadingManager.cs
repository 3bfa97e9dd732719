/*
 * Activates the loading screen, then fires its Animator's "Open" trigger.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class FullScreenLoadingManager : MonoBehaviour
{
    public void OpenAnim()
    {
        gameObject.SetActive(true);
        GetComponent<Animator>().SetTrigger("Open");
    }
}

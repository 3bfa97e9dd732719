/*
 * Each time the object is enabled, fires the animator trigger "Move" followed by the sub-prestige
 * index, e.g. "Move2" for index 2.
 */
using UnityEngine;
using Zenject;
using Big;

[RequireComponent(typeof(Animator))]
public class PrestigeCarManager : MonoBehaviour
{
    [Inject]
    private PlayerData Player;

    protected void OnEnable()
    {
        GetComponent<Animator>().SetTrigger("Move" + Player.SubPrestigeIndex.Value);
    }
}

/*
 * Shows this object only while the current character is affordable and below max level.
 */
using UniRx;
using UnityEngine;
using Zenject;

public class CharacterUpgradeAvailableUI : MonoBehaviour {

    [Inject]
    private CharacterUpdateRunner updater;

    [Inject]
    private void Init ()
    {
        updater.Upgradeable.SubscribeToActive(gameObject).AddTo(this);
    }
}

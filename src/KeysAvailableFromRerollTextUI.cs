/*
 * Shows the character updater's count of keys available from a reroll in the attached Text,
 * formatted by BigString, until this component is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;
using Big;

[RequireComponent(typeof(Text))]
public class KeysAvailableFromRerollTextUI : MonoBehaviour
{
    [Inject]
    ReactiveProperty<CharacterState> CharacterStates;
    [Inject]
    CharacterUpdateRunner updater;

    protected void Start()
    {
        updater.KeysAvailableFromReroll
            .Select(k => BigString.ToString(k))
            .SubscribeToText(GetComponent<Text>())
            .AddTo(this);
    }
}

/*
 * Writes the current character's level into the sibling Text and switches to the new character's
 * level stream whenever the state changes.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[RequireComponent(typeof(Text))]
public class CharacterLevelTextUI : MonoBehaviour
{
    [Inject]
    private ReactiveProperty<CharacterState> CharacterStates;

    protected void Start() =>
        CharacterStates.Select(cs => cs.Level.AsObservable()).Switch()
                .SubscribeToText(GetComponent<Text>()).AddTo(this);
}

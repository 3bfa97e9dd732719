/*
 * Shows this object when the prestige runner reports a newly unlocked character and pushes that
 * character into the local CharacterStateInstaller so bound children display it. The object is
 * hidden again once CharacterIntroductionDone emits.
 */
using UniRx;
using UnityEngine;
using Zenject;

public class CharacterIntroSequenceManager : MonoBehaviour
{
    [Inject]
    private PrestigeRunner prestigeRunner;

    private CharacterStateInstaller states;

    [Inject]
    private void Init ()
    {
        var newCharacters = prestigeRunner.CharacterUnlocked;

        states = GetComponent<CharacterStateInstaller>();

        newCharacters.Subscribe(cs => {
            states.CharacterStates.Value = cs;
        }).AddTo(this);

        newCharacters.Select(_ => true).SubscribeToActive(gameObject).AddTo(this);
        prestigeRunner.CharacterIntroductionDone.Select(_ => false).SubscribeToActive(gameObject).AddTo(this);
    }

    public void SequenceComplete()
    {
        // Called when the sequence ends; emitting here also fires the hide subscription set up in
        // Init.
        prestigeRunner.CharacterIntroductionDone.OnNext(states.CharacterStates.Value);
    }
}

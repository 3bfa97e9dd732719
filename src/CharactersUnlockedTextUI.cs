/*
 * Rewrites the localized text with its own key whenever the unlocked count changes, passing that
 * count and the total number of character states as arguments, such as 3 and 10.
 */
using UniRx;
using UnityEngine;
using Zenject;

[RequireComponent(typeof(LocalizedText))]
public class CharactersUnlockedTextUI : MonoBehaviour
{
    [Inject]
    private PrestigeRunner prestigeRunner;

    [Inject]
    private PlayerData playerData;

    [Inject]
    private void Init ()
    {
        var loco = GetComponent<LocalizedText>();

        prestigeRunner.UnlockedCharacters.Subscribe( count => {
            loco.SetText(loco.key, count, playerData.CharacterStates.Count);
        }).AddTo(this);
    }
}

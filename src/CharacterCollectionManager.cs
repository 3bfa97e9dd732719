/*
 * Builds the character collection: for every character state in the player data it instantiates
 * two cards, a normal one and a locked one, parents both under Container, and hands each card that
 * state.
 */
using Assets.Scripts.UI.Services;
using UnityEngine;
using Zenject;

public class CharacterCollectionManager : MonoBehaviour
{
    [Inject]
    private PlayerData playerData;

    [Inject]
    private GameInstantiator instantiator;

    public GameObject Container;

    [Inject]
    private void Init()
    {
        playerData.CharacterStates.ForEach(state =>
        {
            var card = InitSingle(state);
            var lockedCard = InitSingle(state, true);
        });
    }

    private GameObject InitSingle(CharacterState state, bool locked = false)
    {
        var path = cardPath(state, locked);
        var card = instantiator.Instantiate(path);
        card.transform.SetParent(Container.transform, false);

        var characterStateInstaller = card.GetComponent<CharacterStateInstaller>();
        if (characterStateInstaller != null) {
            characterStateInstaller.CharacterStates.Value = state;
        }

        return card;
    }

    /// <summary>
    /// The state does not affect the path; only the locked flag does, so all normal cards share one
    /// prefab and all locked cards share another.
    /// </summary>
    private string cardPath(CharacterState state, bool locked = false) =>
        $"CharacterUI/CardCharacter{(locked ? "Locked" : string.Empty)}";
}

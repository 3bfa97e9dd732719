/*
 * Shows the profile picture for the injected character: whenever the character id changes, it
 * clears this object's children and instantiates that id's picture prefab beneath it.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CharacterProfilePictureUI : MonoBehaviour
{
    [Inject]
    private ReactiveProperty<CharacterState> CharacterStates;

    [Inject]
    private GameInstantiator instantiator;

    [Inject]
    private void Init ()
    {
        CharacterStates.Select(cs => cs.data.id)
            .DistinctUntilChanged()
            .Select(id=> $"CharacterUI/CharacterProfilePictures/CharacterProfile{id}")
            .Subscribe(path => {
                gameObject.DestroyAndNotifyChildren();
                var profileImage = instantiator.Instantiate(path);
                profileImage.transform.SetParent(transform, false);
            })
            .AddTo(this);
    }
}

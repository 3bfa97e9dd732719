/*
 * Whenever UIState publishes character details, stores them in the injected CharacterState
 * property and activates this object.
 */
using UnityEngine;
using UniRx;
using Zenject;

public class RetireCharacterManager : MonoBehaviour
{
    #region Injects

    [Inject]
    private ReactiveProperty<CharacterState> CharacterStates;
    [Inject]
    private UIState uiState;
    #endregion

    [Inject]
    private void Init()
    {
        uiState.CharacterDetails.Subscribe(cs =>
        {
            CharacterStates.Value = cs;
            this.gameObject.SetActive(true);
        }).AddTo(this);
    }
}

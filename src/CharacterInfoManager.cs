/*
 * Drives a character detail panel from the injected character state and its CharacterUpdateRunner.
 * It binds the upgrade price, the button's interactability, the level text and the max-level
 * visibility, and it plays a gender-based greeting sound each time the shown character changes.
 * Button presses go to the runner, or to the UI state for retiring.
 */
using System;
using Big;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CharacterInfoManager : MonoBehaviour
{
    [Inject]
    private GameService gameService;

    [Inject]
    private ReactiveProperty<CharacterState> CharacterStates;

    [Inject]
    private CharacterUpdateRunner updater;

    [Inject]
    private UIState uiState;

    public Button UpgradeButton;

    public Text LevelText;

    public Text UpgradePriceText;

    public GameObject MaxLevelReached;

    [Inject]
    public void Init ()
    {
        updater.NextUpgradePrice.Select (k => BigString.ToString(k, 2))
                .SubscribeToText(UpgradePriceText).AddTo(this);
        updater.Upgradeable
                .SubscribeToInteractable(UpgradeButton).AddTo(this);
        // Switch moves to each new character's level stream and drops the previous one, so the
        // text follows level changes of whichever character is shown.
        CharacterStates.Select(cs => cs.Level.AsObservable()).Switch()
                .SubscribeToText(LevelText).AddTo(this);

        updater.MaxLevelReached.SubscribeToActive(MaxLevelReached).AddTo(this);

        // At max level the button is hidden and the MaxLevelReached object is shown; below max
        // level the reverse holds.
        updater.MaxLevelReached.Select(r => !r)
            .SubscribeToActive(UpgradeButton.gameObject).AddTo(this);

        CharacterStates.Select(s => {
                return (s.data.gender == Assets.Scripts.Renrebex.Game.CharacterGender.Female) ?
                    "vip_female_emote" :
                    "vip_male_emote";
            })
            .Subscribe(e => {
                AudioController.Instance.QueueEvent(new AudioEvent(e, AUDIOEVENTACTION.Play));
            }).AddTo(this);
    }

    public void UpgradeCharacter()
    {
        updater.UpgradeCharacter();
    }

    public void Retire()
    {
        uiState.CharacterDetails.OnNext(CharacterStates.Value);
    }

}

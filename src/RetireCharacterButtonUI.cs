/*
 * Retires the current character in exchange for gems. Each click compares the gem balance with the
 * reroll cost. If the balance is enough, Retire pays with gems and, in the purchase callback,
 * hides the info panel and popup, grants the prestige money from the reroll, resets the level to 0
 * and publishes a CharacterRetirement. Otherwise the shortfall goes to NotEnoughGemsRunner.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

[RequireComponent(typeof(Button))]
public class RetireCharacterButtonUI : MonoBehaviour
{
    #region Injects

    [Inject]
    private ReactiveProperty<CharacterState> CharacterStates;
    [Inject]
    private GameService gameService;
    [Inject]
    private CharacterUpdateRunner updater;
    [Inject]
    private PlayerData playerData;
    [Inject]
    private NotEnoughGemsRunner GemsRunner;
    [Inject(Id = "CharacterInfoNode")]
    private RectTransform CharacterInfoNode;
    [Inject]
    private CharacterRunner characterRunner;

    #endregion

    #region Public Variables

    public GameObject Popup;

    #endregion

    [Inject]
    private void Init()
    {
        // Balance and cost are read at click time, and an equal balance counts as enough.
        GetComponent<Button>().OnClickAsObservable().Select(_ => playerData.Gems.Value >= updater.GemsRequiredToReRoll.Value).Subscribe(hasMoney =>
            {
                if (hasMoney)
                {
                    Retire();
                }
                else
                {
                    NotEnoughGems();
                }
            }).AddTo(this);
    }

    public void NotEnoughGems()
    {
        // Passes the shortfall, e.g. a cost of 50 with 30 gems gives 20.
        GemsRunner.NotEnoughGems(updater.GemsRequiredToReRoll.Value - playerData.Gems.Value);
    }

    public void Retire()
    {
        var id = CharacterStates.Value.data.id;
        var gemCost = updater.GemsRequiredToReRoll.Value;

        gameService.BuyWithGems(gemCost, "Retire", () =>
        {
            CharacterInfoNode.gameObject.Children().ToList().ForEach(go => go.SetActive(false));
            Popup.SetActive(false);

            var prestigeMoney = updater.KeysAvailableFromReroll.Value;
            // The level is read before it is reset to 0, so the retirement event carries the level
            // the character had.
            var prestigeLevel = CharacterStates.Value.Level.Value;
            CharacterStates.Value.Level.Value = 0;

            gameService.AddFundsPrestigeMoney(prestigeMoney, "Retire", null);

            characterRunner.CharacterRetirements.OnNext(new CharacterRetirement()
            {
                previousLevel = prestigeLevel,
                gemCost = gemCost,
                characterData = CharacterStates.Value.data
            });
        }, null);
    }

}

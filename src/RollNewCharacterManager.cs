/*
 * Makes the roll button interactable only while prestige money covers the next unlock price and
 * unlock costs remain. A click buys a random artifact. The whole object is shown only while
 * unlocked characters are below the available slots.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

public class RollNewCharacterManager : MonoBehaviour
{
    #region Injects

    [Inject]
    PlayerData playerData;
    [Inject]
    PrestigeRunner prestigeRunner;
    [Inject]
    Economies economies;
    [Inject]
    GameSettings gameSettings;

    #endregion

    #region Public Variables

    public Button RollButton;

    #endregion

    [Inject]
    void Init()
    {
        // With three unlock costs, rolling stays possible while the unlocked count is 0, 1 or 2.
        var unlocksRdy = prestigeRunner.UnlockedCharacters.Select(unlocked => unlocked < economies.CharacterUnlockCosts.Count);
        playerData.PrestigeMoney
            .CombineLatest(prestigeRunner.NextCharacterUnlockPrice, (money, price) => money >= price)
            .CombineLatest(unlocksRdy, (a, b) => a && b)
            .DistinctUntilChanged()
            .SubscribeToInteractable(RollButton);

        RollButton.OnClickAsObservable().Subscribe(_ => prestigeRunner.BuyRandomArtifact());


        prestigeRunner.UnlockedCharacters
            .CombineLatest(prestigeRunner.AvailableSlots, (c, max) => c < max)
            .SubscribeToActive(this.gameObject);
    }
}

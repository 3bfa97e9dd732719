// Main scene: the characters (collection with its card prefabs, roll panel, intro, slot offer, retire popup under
// CharacterInfoNode, indicator) and the prestige panel with its key-amount popup.
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>Stands in for the card prefabs' own display: a normal card shows while its character's level is above 0, a locked one while it is 0.</summary>
public class CharacterCardView : MonoBehaviour
{
    /// <summary>
    /// Set by the prefab build: false on the normal card, true on the locked one, which flips the
    /// test in Init.
    /// </summary>
    public bool Locked;

    /// <summary>
    /// Switch follows the newest CharacterState: each new state drops the old Level stream and
    /// subscribes to the new one. level &gt; 0 != Locked gives true for level 3 on a normal card,
    /// true for level 0 on a locked card, and false for level 0 on a normal card; AddTo ties the
    /// subscription to this component's lifetime.
    /// </summary>
    [Inject]
    void Init(ReactiveProperty<CharacterState> states) =>
        states.Select(s => s.Level.AsObservable()).Switch().Select(level => level > 0 != Locked).SubscribeToActive(gameObject).AddTo(this);
}

public static partial class Scenes
{
    static partial void BuildCharacters(GameObject root)
    {
        Prefab("CharacterUI/CardCharacter", card =>
        {
            CharacterView(card);
            card.AddComponent<CharacterCardView>();
            var info = card.AddComponent<CharacterInfoManager>();
            // CharacterView above made the Level child; without it Find returns null and
            // GetComponent throws.
            info.LevelText = card.transform.Find("Level").GetComponent<Text>();
            Add<CharacterDescriptionText>(card, "Description");
            Add<CharacterUpgradeAvailableUI>(card, "UpgradeAvailable");
            info.UpgradeButton = AddButton(card, "UpgradeButton", info.UpgradeCharacter);
            // The price text is a child of the upgrade button's object, not of the card.
            info.UpgradePriceText = AddText(info.UpgradeButton.gameObject, "Price");
            info.MaxLevelReached = Node(card, "MaxLevelReached");
            AddButton(card, "RetireButton", info.Retire);
        });
        // The locked card adds the installer itself instead of calling CharacterView, so it has no
        // name, level or normal picture, only the locked picture and description.
        Prefab("CharacterUI/CardCharacterLocked", card =>
        {
            card.AddComponent<CharacterStateInstaller>();
            card.AddComponent<CharacterCardView>().Locked = true;
            Add<CharacterProfilePictureLockedUI>(card, "LockedPicture");
            Add<CharacterDescriptionText>(card, "Description");
        });

        var panel = Node(root, "Characters");
        // The collection's Container is the Cards node beside it under the panel.
        Add<CharacterCollectionManager>(panel, "Collection").Container = Node(panel, "Cards");
        var roll = Add<RollNewCharacterManager>(panel, "RollPanel");
        roll.RollButton = AddButton(roll.gameObject, "RollButton");
        var unlocked = Add<LocalizedText>(panel, "CharactersUnlocked");
        unlocked.key = "Characters.Unlocked.Amount";
        unlocked.gameObject.AddComponent<CharactersUnlockedTextUI>();
        var offer = Add<EnableWhenCharacterSlotsAvailableUI>(panel, "SlotOffer");
        AddButton(offer.gameObject, "BuySlotButton", offer.IncreaseCapacity);
        Node(panel, "SlotsIncreased", false).AddComponent<EnableWhenCharacterSlotsIncreasedUI>();
        Add<EnableWhenCharacterSlotsMaxedOutUI>(panel, "SlotsMaxedOut");

        var intro = Node(root, "CharacterIntro", false);
        CharacterView(intro);
        AddButton(intro, "ContinueButton", intro.AddComponent<CharacterIntroSequenceManager>().SequenceComplete);

        // Relies on a CharacterInfoNode child already under root, which MainRoot adds; without it
        // Find returns null and .gameObject throws.
        var popup = Node(root.transform.Find("CharacterInfoNode").gameObject, "RetirePopup", false);
        CharacterView(popup);
        popup.AddComponent<RetireCharacterManager>();
        Add<KeysAvailableFromRerollTextUI>(popup, "RerollKeys");
        Add<RetireCharacterButtonUI>(popup, "RetireButton").Popup = popup;
        AddButton(popup, "CloseButton", () => popup.SetActive(false));

        var indicator = Add<CharacterIndicatorManager>(root, "CharacterIndicator");
        Set(indicator, "m_characterImage", Node(indicator.gameObject, "Image").transform);

        // Declared before the prestige panel so the prestige button's handler can capture it; that
        // button only activates this popup, and its Confirm button does the prestige.
        var keys = Node(root, "PrestigePopup", false);
        var prestige = Add<PrestigeManager>(root, "Prestige");
        var go = prestige.gameObject;
        prestige.PrestigeProgress = Add<Slider>(go, "Progress");
        prestige.PrestigeButton = AddButton(go, "PrestigeButton", () => keys.SetActive(true));
        prestige.PrestigeInfoButton = AddButton(go, "PrestigeInfoButton");
        prestige.PrestigeCurrencyNotifier = Node(go, "CurrencyNotifier");
        Set(Add<CitiesBuiltTextUI>(go, "CitiesBuilt"), "m_add", 1);
        // One EnabledOnTheme child per EpicLocation value, named Theme plus the value and listing
        // only that value.
        foreach (EpicLocation theme in Enum.GetValues(typeof(EpicLocation)))
            Add<EnabledOnTheme>(go, "Theme" + theme).locations = new[] { theme };

        var amount = keys.AddComponent<PrestigeKeyAmountManager>();
        var keyText = Add<RollingTextManager>(keys, "Keys");
        var slerp = Add<SlerpManager>(keys, "KeySlerp");
        slerp.Target = keyText.transform;
        // The key text's animator is the slerp's hit target, and its pool takes copies of the Key
        // particle.
        slerp.TargetAnimator = keyText.gameObject.AddComponent<Animator>();
        slerp.Pool = slerp.gameObject.AddComponent<PoolManager>();
        slerp.Pool.Prefab = Particle("Key");
        Set(amount, "m_keyText", keyText);
        Set(amount, "m_keySlerp", slerp);
        Set(amount, "m_locations", new[] { Node(keys, "City0").transform, Node(keys, "City1").transform, Node(keys, "City2").transform });
        Node(keys, "Car").AddComponent<PrestigeCarManager>();
        // PrestigeRunner is resolved from the current scene context on each click, not while
        // building.
        AddButton(keys, "ConfirmButton", () => SceneContext.Current.Container.Resolve<PrestigeRunner>().Prestige());
        AddButton(keys, "CloseButton", () => keys.SetActive(false));
    }

    /// <summary>Makes go a character's context showing its portrait, name and level.</summary>
    static void CharacterView(GameObject go)
    {
        go.AddComponent<CharacterStateInstaller>();
        Add<CharacterProfilePictureUI>(go, "Picture");
        Add<CharacterNameText>(go, "Name");
        Add<CharacterLevelTextUI>(go, "Level");
    }
}

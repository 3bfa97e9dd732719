// Main's suitcases: the three suitcase buttons with their badges, the blueprint opening screen (SuitcaseOpening)
// and the card opening screen (CardOpening) with their cards, counters and reward particles.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildSuitcases(GameObject root)
    {
        var buttons = Node(root, "Suitcases");
        // Silver and diamond declare their own Open (not an override), so each button binds its class's.
        SuitcaseButton<SuitcaseManager>(buttons, "SuitcaseButton", s => s.Open);
        SuitcaseButton<SilverSuitcaseManager>(buttons, "SilverSuitcaseButton", s => s.Open);
        SuitcaseButton<DiamondSuitcaseManager>(buttons, "DiamondSuitcaseButton", s => s.Open);
        // One particle prefab is shared by all three resource cards' pools.
        BuildBlueprintOpening(root, Particle("Particle"));
        BuildCardOpening(root);
    }

    /// <summary>
    /// open picks the method on T itself, so a class's own Open is bound rather than the base one.
    /// </summary>
    static void SuitcaseButton<T>(GameObject parent, string name, System.Func<T, UnityEngine.Events.UnityAction> open) where T : SuitcaseManager
    {
        var button = AddButton(parent, name);
        var manager = button.gameObject.AddComponent<T>();
        // The listener is added after AddComponent, because open needs the manager instance.
        button.onClick.AddListener(open(manager));
        // The badge is a child of the button, and its count text sits under the badge.
        var badge = Node(button.gameObject, "Badge");
        Set(manager, "OpenSuitcaseButton", button);
        Set(manager, "SuitcaseAmountBadgeText", AddText(badge, "Count"));
        Set(manager, "SuitcaseAmountBadgeGameObject", badge);
    }

    /// <summary>The older screen: one reward at a time, blueprints counting up on a slider, resources flying to counters.</summary>
    static void BuildBlueprintOpening(GameObject root, GameObject particle)
    {
        var screen = Node(root, "SuitcaseOpening");
        // Both opening screens carry the same Menu.SuitcaseOpening.
        screen.AddComponent<MenuView>().Menu = Menu.SuitcaseOpening;
        var m = screen.AddComponent<SuitcaseOpeningManager>();
        m.animator = screen.AddComponent<Animator>();
        m.TouchController = AddButton(screen, "TouchController");
        m.ItemsLeft = AddText(screen, "ItemsLeft");
        m.BusinessNameText = AddText(screen, "Title");
        m.BusinessNameRarityText = AddText(screen, "Rarity");
        var building = Node(screen, "Building");
        m.BuildingIconContainer = Node(building, "Icon");
        m.BlueprintAmountText = AddText(building, "Amount");
        m.CurrentBlueprintLevel = AddText(building, "Level");
        m.BlueprintRequirementText = AddText(building, "Blueprints");
        m.BlueprintAmountSlider = Add<Slider>(building, "Progress");
        m.LevelUpObject = Node(building, "LevelUp", false);
        m.LevelUpProfitText = AddText(m.LevelUpObject, "Profit");
        m.NewCardObject = Node(building, "NewCard", false);
        // Only the building node is listed here.
        m.ShowOnlyOnBuildingCard = new[] { building };
        (m.GemCard, m.GemAmount, m.GemSlerps) = ResourceCard(screen, "GemCard", "Gems", particle);
        (m.GoldCard, m.GoldAmount, m.GoldSlerps) = ResourceCard(screen, "CoinCard", "Coins", particle);
        (m.LoveCard, m.LoveAmount, m.LoveSlerps) = ResourceCard(screen, "LoveCard", "Love", particle);
    }

    /// <summary>A resource card with its amount, and the counter its particles fly to (animator, slerps and their pool on one object).</summary>
    static (GameObject, Text, SlerpManager) ResourceCard(GameObject screen, string card, string counter, GameObject particle)
    {
        // The card starts hidden, while its counter stays shown.
        var go = Node(screen, card, false);
        var target = Node(screen, counter);
        var slerps = target.AddComponent<SlerpManager>();
        slerps.Target = target.transform;
        // TrimEnd removes every trailing 's': "Gems" gives "Gemhit", "Coins" gives "Coinhit", and
        // "Love" becomes "Hearthit".
        slerps.Trigger = (counter == "Love" ? "Heart" : counter.TrimEnd('s')) + "hit";
        slerps.TargetAnimator = target.AddComponent<Animator>();
        // The pool sits on the counter object, next to its animator and slerps.
        slerps.Pool = target.AddComponent<PoolManager>();
        slerps.Pool.Prefab = particle;
        return (go, AddText(go, "Amount"), slerps);
    }

    /// <summary>The card screen: one card per hold under Cards, rolling coin and gem counters, Continue closes it.</summary>
    static void BuildCardOpening(GameObject root)
    {
        var screen = Node(root, "CardOpening");
        // This screen carries the same Menu value as the blueprint screen.
        screen.AddComponent<MenuView>().Menu = Menu.SuitcaseOpening;
        var m = screen.AddComponent<NewSuitCaseOpeningManager>();
        Set(m, "SuitcaseAnimator", Add<Animator>(screen, "Suitcase"));
        Set(m, "TouchController", AddButton(screen, "TouchController"));
        Set(m, "FingerNode", Node(screen, "Finger"));
        Set(m, "ItemsLeft", AddText(screen, "ItemsLeft"));
        Set(m, "BluePrintContentTransform", Node(screen, "Cards").transform);
        Set(m, "CloseSequenceButton", AddButton(screen, "Continue", m.CloseSequenceCompleted).gameObject);
        Set(m, "VisualCoinText", Counter(screen, "Coins"));
        Set(m, "VisualGemText", Counter(screen, "Gems"));
        // These become fields such as "BluePrintKeysPrefab", and each card has only an amount
        // text.
        foreach (var (field, name) in new[] { ("Keys", "KeysCard"), ("Love", "LoveCard"), ("Coin", "CoinCard"), ("Gem", "GemCard") })
        {
            var card = Engine.Prefab(new GameObject(name));
            Set(card.AddComponent<BlueprintResourceManager>(), "Amount", AddText(card, "Amount"));
            Set(m, "BluePrint" + field + "Prefab", card);
        }
        foreach (var rarity in new[] { "Common", "Rare", "Legendary" })
        {
            var card = Engine.Prefab(new GameObject(rarity + "Card"));
            var b = card.AddComponent<BlueprintBuildingManager>();
            foreach (var field in new[] { "Title", "Amount", "Level", "Progress" })
                Set(b, field, AddText(card, field));
            // This sets "BluePrintCommonPrefab", "BluePrintRarePrefab" and
            // "BluePrintLegendaryPrefab".
            Set(m, "BluePrint" + rarity + "Prefab", card);
        }
    }

    static RollingTextManager Counter(GameObject screen, string name)
    {
        var counter = Add<RollingTextManager>(screen, name);
        // The CurrencyRunner sits on the counter's own object and points at its Text.
        Set(counter.gameObject.AddComponent<CurrencyRunner>(), "VisualCurrencyText", counter.GetComponent<Text>());
        return counter;
    }
}

// Replacing a lot's building: each lot's select button, the structure-select and replace menus with their card
// prefabs (StructuresUI/Card*, StructuresUI/StructureCard*), and the building intro and upgrade screens.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildStructures(GameObject root)
    {
        // The menus' close buttons are bound to the HUD's CloseMenus, as the inspector binds them.
        UnityAction Close(string reason) => () => root.transform.Find("HUD").GetComponent<HudManager>().CloseMenus(reason);
        // This is the same "lots" table as the economy. The Lot nodes must already exist, or Find
        // returns null and .gameObject throws.
        foreach (var row in Economies.Table("lots"))
        {
            var select = AddButton(root.transform.Find("Lot" + row[0]).gameObject, "SelectButton");
            var manager = select.gameObject.AddComponent<StructureSelectManager>();
            // The spot is parsed again here, so it stays equal to the lot's name suffix.
            manager.BlockSpot = int.Parse(row[0]);
            manager.MenuButton = select;
            manager.MaximumLove = AddText(select.gameObject, "MaxLove");
        }
        MenuNode(root, Menu.StructureSelect);

        var replace = Add<StructureSelectMenuManager>(root, "ReplaceStructures");
        replace.ReplacingCardContainer = Node(replace.gameObject, "CurrentCard");
        replace.UnlockedAmount = AddText(replace.gameObject, "UnlockedAmount");
        replace.BusinessInventory = Node(replace.gameObject, "Cards");
        AddButton(replace.gameObject, "CloseButton", Close("ReplaceStructuresClosed"));

        // Two prefabs per BuildingRarity name plus "Locked", for example "StructuresUI/CardLocked"
        // and "StructuresUI/StructureCardLocked".
        foreach (var kind in Enum.GetNames(typeof(BuildingRarity)).Append("Locked"))
        {
            Prefab("StructuresUI/Card" + kind, card =>
            {
                var c = card.AddComponent<CardManager>();
                c.IconContainer = Node(card, "Icon");
                c.BusinessName = AddText(card, "Name");
                c.Level = AddText(card, "Level");
            });
            Prefab("StructuresUI/StructureCard" + kind, card =>
            {
                var c = card.AddComponent<ReplacingCardManager>();
                c.IconContainer = Node(card, "Icon");
                c.BusinessName = AddText(card, "Name");
                c.Price = AddText(card, "Price");
                c.LoveGained = AddText(card, "LoveGained");
                c.EstimatedProfits = AddText(card, "DailyProfits");
                // Two separate sliders: the normal one and the platinum one.
                c.SliderContainer = Blueprints(card, "Blueprints", false);
                c.PlatinumSliderContainer = Blueprints(card, "PlatinumBlueprints", true);
                // A locked building's card has no replace button to press.
                c.ReplaceButton = AddButton(card, "ReplaceButton");
                c.ReplaceButton.gameObject.SetActive(kind != "Locked");
            });
        }

        var intro = Add<StructureIntroSequenceManager>(root, "StructureIntro");
        intro.BuildingNode = Node(intro.gameObject, "Building");
        intro.BusinessFoundText = AddText(intro.gameObject, "Text");
        AddButton(intro.gameObject, "ContinueButton", intro.SequenceComplete);
        // Hidden only after wiring, so everything under it is built while it is active.
        intro.gameObject.SetActive(false);

        var upgrade = Add<StructureUpgradeSequenceManager>(root, "StructureUpgrade");
        upgrade.BusinessUpgradedText = AddText(upgrade.gameObject, "Title");
        upgrade.OldBuildingNode = Node(upgrade.gameObject, "OldBuilding");
        upgrade.NewBuildingNode = Node(upgrade.gameObject, "NewBuilding");
        upgrade.UpgradeValue = AddText(upgrade.gameObject, "Value");
        AddButton(upgrade.gameObject, "ContinueButton", upgrade.SequenceComplete);
        // Hidden after wiring, the same as the intro.
        upgrade.gameObject.SetActive(false);
    }

    /// <summary>A card's blueprint slider with its "blueprints/next" text, shown at platinum levels or below them.</summary>
    static GameObject Blueprints(GameObject card, string name, bool platinum)
    {
        var s = Add<CardSliderManager>(card, name);
        s.Platinum = platinum;
        s.Slider = Add<Slider>(s.gameObject, "Slider");
        s.Amount = AddText(s.gameObject, "Amount");
        return s.gameObject;
    }
}

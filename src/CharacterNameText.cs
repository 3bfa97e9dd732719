/*
 * Supplies the name key prefix, so character id 3 reads "PrestigeCharacterName.3".
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CharacterNameText : CharacterAttributeText
{
    protected override string attributeKeyStart() => "PrestigeCharacterName.";
}

/*
 * Shows localized text for the injected character: each new state's id is appended to the key
 * prefix a subclass supplies, looked up through the localization service and written to the
 * sibling Text.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[RequireComponent(typeof(Text))]
public abstract class CharacterAttributeText : MonoBehaviour
{
    [Inject]
    private ReactiveProperty<CharacterState> characterStates;

    [Inject]
    private LocalizationService localization;

    private Text attributeText;

    protected abstract string attributeKeyStart();

    protected void Start ()
    {
        attributeText = GetComponent<Text>();

        characterStates.Select(cs => cs.data.id)
            .Select(id=> attributeKeyStart() + id)
            .Select(key => localization.Text(key))
            .SubscribeToText(attributeText)
            .AddTo(this);
    }
}

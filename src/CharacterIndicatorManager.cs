/*
 * Shows a short-lived character indicator. Init fetches or creates the character's image, parents
 * it under m_characterImage, plays a greeting sound chosen by the character's gender, and destroys
 * this object 1.2 seconds later. OnAnimationEnd instead destroys it one frame after it is called.
 */
using System;
using Assets.Scripts.Renrebex.Game;
using UniRx;
using UnityEngine;

public class CharacterIndicatorManager : MonoBehaviour
{
    [Zenject.Inject]
    private CharacterIndicatorRunner IndicatorRunner;

    [Zenject.Inject]
    private PlayerData playerData;

    [SerializeField]
    private Transform m_characterImage;

    public void Init (int id)
    {
        var character = IndicatorRunner.GetOrCreateCharaterImage (id);
        character.transform.SetParent (m_characterImage, false);

        // The gender is looked up by id among the player's character states, so the id is expected
        // to be one of them.
        var charData = playerData.CharacterStates.Find (s => s.data.id == id).data;

        string characterGreetingEvent = (charData.gender == CharacterGender.Female) ?
            "vip_female_emote" :
            "vip_male_emote";

        AudioController.Instance.QueueEvent (new AudioEvent (characterGreetingEvent, AUDIOEVENTACTION.Play));

        Observable.Timer (TimeSpan.FromSeconds (1.2))
            .Subscribe (_ => {
                gameObject.DestroyAndNotify ();
            }).AddTo (this);
    }

    public void OnAnimationEnd ()
    {
        Observable.NextFrame ()
            .Subscribe (_ => {
                gameObject.DestroyAndNotify ();
            }).AddTo (this);
    }
}

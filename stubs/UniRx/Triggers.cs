// Stand-in for UniRx.Triggers: hidden components that turn a GameObject's destroy and pointer clicks into streams.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        internal readonly CompositeDisposable Disposables = new CompositeDisposable();
        internal readonly Subject<Unit> Destroyed = new Subject<Unit>();

        void OnDestroy()
        {
            Destroyed.OnNext(Unit.Default);
            Destroyed.OnCompleted();
            Disposables.Dispose();
        }
    }

    public class ObservablePointerClickTrigger : MonoBehaviour, IPointerClickHandler
    {
        internal readonly Subject<PointerEventData> Clicks = new Subject<PointerEventData>();

        public void OnPointerClick(PointerEventData eventData) => Clicks.OnNext(eventData);
    }

    public static class ObservableTriggerExtensions
    {
        /// <summary>
        /// Subscribing after the destroy gets only completion, with no value, because Destroyed has
        /// already completed; UniRx then hands back a single Unit.
        /// </summary>
        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject) => Get<ObservableDestroyTrigger>(gameObject).Destroyed;

        public static IObservable<PointerEventData> OnPointerClickAsObservable(this UIBehaviour component) => Get<ObservablePointerClickTrigger>(component.gameObject).Clicks;

        internal static T Get<T>(GameObject gameObject) where T : Component => gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
    }
}

// Stand-in for UniRx's UnityUIComponentExtensions and ObservableWWW.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using R = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => R.Create<Unit>(o =>
        {
            UnityAction onClick = () => o.OnNext(Unit.Default);
            button.onClick.AddListener(onClick);
            return () => button.onClick.RemoveListener(onClick);
        });

        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text) => source.Subscribe(x => text.text = x?.ToString());

        public static IDisposable SubscribeToInteractable(this IObservable<bool> source, Selectable selectable) => source.Subscribe(x => selectable.interactable = x);
    }

    public static class ObservableWWW
    {
        /// <summary>Starts the request on subscribe; emits the finished WWW, or fails with its error.</summary>
        public static IObservable<WWW> GetWWW(string url) => R.Defer(() =>
        {
            var www = new WWW(url);
            // Fails with a plain Exception holding the error text, where UniRx raises its
            // WWWErrorException.
            return Observable.EveryUpdate().StartWith(0).Where(_ => www.isDone).Take(1)
                .SelectMany(_ => string.IsNullOrEmpty(www.error) ? R.Return(www) : R.Throw<WWW>(new Exception(www.error)));
        });
    }
}

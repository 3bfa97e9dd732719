using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class RXExt
{
    public static IObservable<bool> Or(this IObservable<bool> a, IObservable<bool> b)
    {
        return a.CombineLatest(b, (x, y) => x || y);
    }

    public static IObservable<bool> And(this IObservable<bool> a, IObservable<bool> b)
    {
        return a.CombineLatest(b, (x, y) => x && y);
    }

    public static IDisposable SubscribeToActive(this IObservable<bool> source, GameObject target)
    {
        return source.Subscribe(target.SetActive);
    }

    /// <summary>Like SubscribeToActive, but values that come after the target is destroyed are ignored.</summary>
    public static IDisposable SubscribeToActiveUntilNull(this IObservable<bool> source, GameObject target)
    {
        return source.Subscribe(active =>
        {
            if (target != null)
                target.SetActive(active);
        });
    }

    /// <summary>Passes values only while the GameObject is active in the hierarchy.</summary>
    public static IObservable<T> WhenEnabled<T>(this IObservable<T> source, GameObject gameObject)
    {
        return source.Where(_ => gameObject.activeInHierarchy);
    }

    /// <summary>Each value's predecessor: nothing for the first value, then the value before the latest.</summary>
    public static IObservable<T> Previous<T>(this IObservable<T> source)
    {
        return Observable.Create<T>(observer =>
        {
            bool any = false;
            T last = default(T);
            return source.Subscribe(value =>
            {
                T previous = last;
                bool had = any;
                last = value;
                any = true;
                if (had)
                    observer.OnNext(previous);
            }, observer.OnError, observer.OnCompleted);
        });
    }

    /// <summary>
    /// Reduces the latest values of all sources with the reducer; emits only after every source has
    /// emitted once (so never for no sources).
    /// </summary>
    public static IObservable<T> CombineLatest<T>(this IEnumerable<IObservable<T>> sources, Func<T, T, T> reducer)
    {
        return Observable.Create<T>(observer =>
        {
            var list = sources.ToList();
            var values = new T[list.Count];
            var has = new bool[list.Count];
            int missing = list.Count;
            var subscriptions = new CompositeDisposable();
            for (int i = 0; i < list.Count; i++)
            {
                int index = i;
                subscriptions.Add(list[i].Subscribe(value =>
                {
                    values[index] = value;
                    if (!has[index])
                    {
                        has[index] = true;
                        missing--;
                    }
                    if (missing == 0)
                        observer.OnNext(values.Aggregate(reducer));
                }, observer.OnError));
            }
            return subscriptions;
        });
    }

    /// <summary>Emits once each time the button is pressed down (a hold counts once however long it lasts).</summary>
    public static IObservable<Unit> OnButtonHeldAsObservable(this Button button)
    {
        var trigger = button.GetComponent<ButtonHeldTrigger>() ?? button.gameObject.AddComponent<ButtonHeldTrigger>();
        return trigger.Held;
    }

    public static HashSet<T> ToSet<T>(this IEnumerable<T> source)
    {
        return new HashSet<T>(source);
    }

    /// <summary>Never ends, so callers must limit how many items they take.</summary>
    public static IEnumerable<T> InfiniteCycle<T>(this IEnumerable<T> source)
    {
        while (true)
        {
            foreach (T item in source)
                yield return item;
        }
    }

    public static void DoEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T item in source)
            action(item);
    }

    /// <summary>The enum member of that exact name, else the fallback.</summary>
    public static T ToEnumOr<T>(this string raw, T fallback) where T : struct
    {
        return Enum.IsDefined(typeof(T), raw) ? Enum.Parse<T>(raw) : fallback;
    }
}

/// <summary>Added by OnButtonHeldAsObservable: a pointer down on an interactable button emits.</summary>
public class ButtonHeldTrigger : MonoBehaviour, IPointerDownHandler
{
    public readonly Subject<Unit> Held = new Subject<Unit>();

    public void OnPointerDown(PointerEventData eventData)
    {
        if (GetComponent<Button>().interactable)
            Held.OnNext(Unit.Default);
    }
}

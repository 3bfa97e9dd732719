// Stand-in for UniRx's Subject, disposables, AddTo, Subscribe overloads and ObservableYieldInstruction.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UniRx's Subscribe overloads (an unhandled OnError throws). They sit in the global namespace because System.Reactive
/// declares the same ones in namespace System: the global ones are found first, so files importing both System and
/// UniRx bind without ambiguity, and files importing only UniRx find them too.
/// </summary>
public static class ObservableExtensions
{
    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => System.ObservableExtensions.Subscribe(source, onNext);

    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) =>
        System.ObservableExtensions.Subscribe(source, onNext, onError);
}

namespace UniRx
{
    public class Subject<T> : IObserver<T>, IObservable<T>
    {
        readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) => inner.OnNext(value);

        public void OnError(Exception error) => inner.OnError(error);

        public void OnCompleted() => inner.OnCompleted();

        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
    }

    /// <summary>Disposes its items together; an item added after that is disposed at once.</summary>
    public class CompositeDisposable : IDisposable, IEnumerable
    {
        readonly List<IDisposable> items = new List<IDisposable>();
        bool disposed;

        public void Add(IDisposable item)
        {
            if (disposed)
            {
                item.Dispose();
            }
            else
            {
                items.Add(item);
            }
        }

        public void Dispose()
        {
            disposed = true;
            foreach (var item in items)
            {
                item.Dispose();
            }
            items.Clear();
        }

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class BooleanDisposable : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes when the GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            Triggers.ObservableTriggerExtensions.Get<Triggers.ObservableDestroyTrigger>(gameObject).Disposables.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable => disposable.AddTo(gameObjectComponent.gameObject);
    }

    /// <summary>
    /// A coroutine step (IEnumerator) that waits until the source completes or fails; with throwOnError the error is
    /// thrown from the coroutine. Disposing ends the subscription.
    /// </summary>
    public class ObservableYieldInstruction<T> : IEnumerator, IDisposable
    {
        readonly IDisposable subscription;
        readonly bool throwOnError;
        bool done;
        Exception error;

        internal ObservableYieldInstruction(IObservable<T> source, bool throwOnError)
        {
            this.throwOnError = throwOnError;
            subscription = source.Subscribe(_ => { }, e =>
            {
                error = e;
                done = true;
            }, () => done = true);
        }

        public object Current => null;

        public bool MoveNext()
        {
            if (error != null && throwOnError)
            {
                throw error;
            }
            return !done;
        }

        public void Reset() { }

        public void Dispose() => subscription.Dispose();
    }
}

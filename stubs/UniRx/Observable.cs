// Stand-in for UniRx's Observable: the factories and operators the game calls, handed on to System.Reactive;
// time operators run on the engine's frame clock, frame operators count engine frames.
using System;
using System.Collections.Generic;
using System.Linq;
using R = System.Reactive.Linq.Observable;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default;
    }

    public static class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => R.Create(subscribe);

        public static IObservable<T> Return<T>(T value) => R.Return(value);

        public static IObservable<T> Never<T>() => R.Never<T>();

        public static IObservable<long> Timer(TimeSpan dueTime) => R.Timer(dueTime, EngineHooks.MainThread);

        public static IObservable<long> Interval(TimeSpan period) => R.Interval(period, EngineHooks.MainThread);

        public static IObservable<long> TimerFrame(int dueTimeFrameCount) => R.Timer(Frames(dueTimeFrameCount), EngineHooks.Frames);

        public static IObservable<long> IntervalFrame(int intervalFrameCount) => R.Interval(Frames(intervalFrameCount), EngineHooks.Frames);

        /// <summary>Emits 0, 1, 2… at the end of every frame from the next one on.</summary>
        public static IObservable<long> EveryUpdate() => IntervalFrame(1);

        public static IObservable<Unit> NextFrame() => TimerFrame(1).Select(_ => Unit.Default);

        public static IObservable<bool> EveryApplicationPause() => EngineHooks.Pause;

        public static IObservable<T> Concat<T>(params IObservable<T>[] sources) => R.Concat(sources);

        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources) => R.Merge(sources);

        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds) => R.Merge(seconds.Prepend(first));

        public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) =>
            R.CombineLatest(left, right, selector);

        public static IObservable<TR> CombineLatest<T1, T2, T3, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, Func<T1, T2, T3, TR> resultSelector) =>
            R.CombineLatest(source1, source2, source3, resultSelector);

        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) => R.Switch(sources);

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => R.Select(source, selector);

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => R.Where(source, predicate);

        public static IObservable<TOther> SelectMany<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => R.SelectMany(source, other);

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => R.SelectMany(source, selector);

        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IEnumerable<TR>> selector) => R.SelectMany(source, selector);

        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => R.Skip(source, count);

        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => R.Take(source, count);

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => R.TakeUntil(source, other);

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => R.DistinctUntilChanged(source);

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => R.Delay(source, dueTime, EngineHooks.MainThread);

        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount) => R.Delay(source, Frames(frameCount), EngineHooks.Frames);

        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => R.Timeout(source, dueTime, EngineHooks.MainThread);

        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => R.StartWith(source, value);

        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => R.AsObservable(source);

        /// <summary>On an error of type TException calls errorAction and completes instead.</summary>
        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction)
            where TException : Exception =>
            R.Catch(source, (TException e) =>
            {
                errorAction(e);
                return R.Empty<T>();
            });

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, UnityEngine.Component target) => source.TakeUntilDestroy(target.gameObject);

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, UnityEngine.GameObject target) =>
            R.TakeUntil(source, Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(target));

        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source, bool throwOnError = true) => new ObservableYieldInstruction<T>(source, throwOnError);

        // The frame scheduler counts half frames.
        static TimeSpan Frames(int count) => TimeSpan.FromTicks(2L * count);
    }
}

// Stand-in for UniRx's ReactiveProperty family, ReactiveCollection and ReactivePropertyExtensions.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UniRx
{
    /// <summary>Holds the latest value and replays it to each new subscriber; never set, it has no value to replay.</summary>
    public class ReadOnlyReactiveProperty<T> : IObservable<T>, IDisposable
    {
        readonly Subject<T> changed = new Subject<T>();
        readonly IDisposable source;
        T current;
        bool hasValue;

        protected ReadOnlyReactiveProperty(T initialValue)
        {
            current = initialValue;
            hasValue = true;
        }

        /// <summary>Follows source at once; distinct drops values equal to the current one.</summary>
        internal ReadOnlyReactiveProperty(IObservable<T> source, bool distinct) => this.source = source.Subscribe(x => Set(x, !distinct));

        public T Value => current;

        protected void Set(T value, bool force)
        {
            if (!force && hasValue && EqualityComparer<T>.Default.Equals(current, value))
            {
                return;
            }
            current = value;
            hasValue = true;
            changed.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = changed.Subscribe(observer);
            if (hasValue)
            {
                observer.OnNext(current);
            }
            return subscription;
        }

        /// <summary>Stops following the source.</summary>
        public void Dispose() => source?.Dispose();

        /// <summary>
        /// A null value gives null here; UniRx's ToString gives the text "(null)" instead.
        /// </summary>
        public override string ToString() => current?.ToString();
    }

    public class ReactiveProperty<T> : ReadOnlyReactiveProperty<T>
    {
        public ReactiveProperty() : base(default(T)) { }

        public ReactiveProperty(T initialValue) : base(initialValue) { }

        internal ReactiveProperty(IObservable<T> source, bool distinct) : base(source, distinct) { }

        /// <summary>Setting notifies only when the value changes.</summary>
        public new T Value
        {
            get => base.Value;
            set => Set(value, false);
        }

        public void SetValueAndForceNotify(T value) => Set(value, true);
    }

    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    public class LongReactiveProperty : ReactiveProperty<long>
    {
        public LongReactiveProperty(long initialValue) : base(initialValue) { }
    }

    public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty(float initialValue) : base(initialValue) { }
    }

    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty() { }

        public StringReactiveProperty(string initialValue) : base(initialValue) { }
    }

    /// <summary>
    /// Only a plain Collection, so changes cannot be observed; UniRx's ReactiveCollection offers
    /// streams such as ObserveAdd and ObserveRemove.
    /// </summary>
    public class ReactiveCollection<T> : Collection<T>
    {
    }

    public static class ReactivePropertyExtensions
    {
        public static ReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source) => new ReactiveProperty<T>(source, true);

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) => new ReadOnlyReactiveProperty<T>(source, true);

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source, T initialValue) =>
            new ReadOnlyReactiveProperty<T>(source.StartWith(initialValue), true);

        /// <summary>Unlike ToReadOnlyReactiveProperty, re-emits a value equal to the current one.</summary>
        public static ReadOnlyReactiveProperty<T> ToSequentialReadOnlyReactiveProperty<T>(this IObservable<T> source) => new ReadOnlyReactiveProperty<T>(source, false);
    }
}

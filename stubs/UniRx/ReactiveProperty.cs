// Stand-in for UniRx's ReactiveProperty and its typed forms: a serializable value that tells its subscribers of changes.
using System;
using System.Collections.Generic;

namespace UniRx
{
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        T value;
        // Made when first needed: a copy read back from a save runs no constructor.
        [NonSerialized] Subject<T> subject;

        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                subject?.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // After Dispose this still sends the current value, unlike UniRx, which only completes
            // new subscribers of a disposed property.
            observer.OnNext(value);
            return (subject ??= new Subject<T>()).Subscribe(observer);
        }

        public void Dispose() => subject?.OnCompleted();
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty() { }
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class LongReactiveProperty : ReactiveProperty<long>
    {
        public LongReactiveProperty(long initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty() { }
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty(string initialValue) : base(initialValue) { }
    }
}

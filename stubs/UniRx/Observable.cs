// Stand-in for UniRx's Observable: the operators the game calls, handed on to System.Reactive, timed in frames; and AddTo.
using System;
using System.Collections.Generic;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, MainThreadDispatcher.Scheduler);

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);

        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count) => Rx.Buffer(source, count);

        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan) =>
            Rx.Buffer(source, timeSpan, MainThreadDispatcher.Scheduler);

        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) =>
            Rx.Timeout(source, dueTime, MainThreadDispatcher.Scheduler);

        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);

        // Emits the operation once it is done, then completes.
        public static IObservable<AsyncOperation> AsObservable(this AsyncOperation operation) => Rx.Create<AsyncOperation>(o =>
        {
            Action<AsyncOperation> done = op => { o.OnNext(op); o.OnCompleted(); };
            operation.completed += done;
            return () => operation.completed -= done;
        });
    }

    public static class DisposableExtensions
    {
        // Disposes the subscription when the component's object is destroyed.
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(component).Subscribe(_ => disposable.Dispose());
            return disposable;
        }
    }
}

// Stand-in for UniRx's ObservableWWW: a WWW request as an observable.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx
{
    public static class ObservableWWW
    {
        // Emits the finished WWW, error or not, on a later frame, then completes.
        public static IObservable<WWW> GetWWW(string url) => System.Reactive.Linq.Observable.Create<WWW>(o =>
        {
            MainThreadDispatcher.Instance.StartCoroutine(Fetch(url, o));
            return () => { };
        });

        static IEnumerator Fetch(string url, IObserver<WWW> observer)
        {
            var www = new WWW(url);
            do yield return null; while (!www.isDone);
            observer.OnNext(www);
            observer.OnCompleted();
        }
    }
}

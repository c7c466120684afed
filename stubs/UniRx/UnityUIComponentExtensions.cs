// Stand-in for UniRx's uGUI extensions: a Button's clicks as an observable, and a string stream shown in a Text.
using System;
using System.Reactive;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => System.Reactive.Linq.Observable.Create<Unit>(o =>
        {
            UnityAction click = () => o.OnNext(Unit.Default);
            button.onClick.AddListener(click);
            return () => button.onClick.RemoveListener(click);
        });

        public static IDisposable SubscribeToText(this IObservable<string> source, Text text) => source.Subscribe(s => text.text = s);
    }
}

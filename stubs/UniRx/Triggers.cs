// Stand-in for UniRx.Triggers: a GameObject's Update, OnDestroy and pointer clicks as observables, from trigger behaviours on it.
using System;
using System.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> UpdateAsObservable(this Component component) =>
            Trigger<ObservableUpdateTrigger>(component).UpdateAsObservable();

        // On an object already destroyed it emits at once.
        public static IObservable<Unit> OnDestroyAsObservable(this Component component) => component == null
            ? System.Reactive.Linq.Observable.Return(Unit.Default)
            : Trigger<ObservableDestroyTrigger>(component).OnDestroyAsObservable();

        // The engine's GetComponent adds the trigger when the object has none.
        static T Trigger<T>(Component component) where T : Component => component.GetComponent<T>();
    }

    public class ObservableUpdateTrigger : MonoBehaviour
    {
        Subject<Unit> update;

        void Update() => update?.OnNext(Unit.Default);
        void OnDestroy() => update?.OnCompleted();
        public IObservable<Unit> UpdateAsObservable() => update ??= new Subject<Unit>();
    }

    public class ObservableDestroyTrigger : MonoBehaviour
    {
        bool destroyed;
        Subject<Unit> onDestroy;

        void OnDestroy()
        {
            destroyed = true;
            onDestroy?.OnNext(Unit.Default);
            onDestroy?.OnCompleted();
        }

        public IObservable<Unit> OnDestroyAsObservable() =>
            destroyed ? System.Reactive.Linq.Observable.Return(Unit.Default) : onDestroy ??= new Subject<Unit>();
    }

    public class ObservablePointerClickTrigger : MonoBehaviour, IPointerClickHandler
    {
        Subject<PointerEventData> onClick;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) => onClick?.OnNext(eventData);
        void OnDestroy() => onClick?.OnCompleted();
        public IObservable<PointerEventData> OnPointerClickAsObservable() => onClick ??= new Subject<PointerEventData>();
    }
}

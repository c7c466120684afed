// Stand-in for UniRx's MainThreadDispatcher: a hidden behaviour whose frames move the scheduler of the time-based operators.
using System;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
    internal class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;
        readonly HistoricalScheduler scheduler = new HistoricalScheduler();
        double seconds;

        internal static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("~MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }

        internal static IScheduler Scheduler => Instance.scheduler;

        // Frame times are summed and rounded to whole microseconds, so float steps like 1/60 s reach
        // a due time on the expected frame. An action that throws leaves the scheduler usable next frame.
        void Update()
        {
            seconds += Time.deltaTime;
            try { scheduler.AdvanceTo(DateTimeOffset.MinValue.AddTicks((long)Math.Round(seconds * 1e6) * 10)); }
            finally { scheduler.Stop(); }
        }
    }
}

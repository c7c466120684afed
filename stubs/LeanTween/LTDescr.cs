// Stand-in for LeanTween's LTDescr (one running tween) and LeanTweenType (its easing curves).
using System;
using UnityEngine;

public class LTDescr
{
    internal readonly GameObject gameObject;
    readonly float time;
    readonly Action<float> apply;
    LeanTweenType ease = LeanTweenType.linear;
    Action onComplete;
    int repeat;
    double passed;
    internal bool done;

    internal LTDescr(GameObject gameObject, float time, Action<float> apply)
    {
        this.gameObject = gameObject;
        this.time = time;
        this.apply = apply;
    }

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setRepeat(int repeat) { this.repeat = repeat; return this; }

    // Applies the eased value for the time passed; the last step lands exactly on the target. A tween
    // whose GameObject was destroyed is dropped.
    internal void Step(float deltaTime)
    {
        if (done) return;
        if (gameObject is not null && gameObject == null) { done = true; return; }
        passed += deltaTime;
        var end = passed >= time - 1e-5; // float frame times may fall just short
        apply?.Invoke(end ? 1 : Ease((float)(passed / time)));
        if (!end) return;
        if (repeat < 0 || --repeat > 0) { passed = 0; return; }
        done = true;
        onComplete?.Invoke();
    }

    float Ease(float t) => ease switch
    {
        LeanTweenType.easeOutQuint => 1 - Pow(1 - t, 5),
        LeanTweenType.easeOutQuart => 1 - Pow(1 - t, 4),
        LeanTweenType.easeInQuart => Pow(t, 4),
        LeanTweenType.easeOutBack => 1 + (t - 1) * (t - 1) * (2.70158f * (t - 1) + 1.70158f),
        LeanTweenType.easeOutExpo => 1 - Pow(2, -10 * t),
        _ => t,
    };

    static float Pow(float x, float y) => (float)Math.Pow(x, y);
}

public enum LeanTweenType { linear, easeOutQuint, easeOutQuart, easeInQuart, easeOutBack, easeOutExpo }

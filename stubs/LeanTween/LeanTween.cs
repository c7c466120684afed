// Stand-in for the LeanTween tweening library: tweens that run over frame time from a hidden updater behaviour.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeanTween : MonoBehaviour
{
    static LeanTween updater;
    readonly List<LTDescr> tweens = new List<LTDescr>();

    static LTDescr Add(GameObject gameObject, float time, Action<float> apply)
    {
        if (updater == null)
        {
            var go = new GameObject("~LeanTween");
            DontDestroyOnLoad(go);
            updater = go.AddComponent<LeanTween>();
        }
        var tween = new LTDescr(gameObject, time, apply);
        updater.tweens.Add(tween);
        return tween;
    }

    void Update()
    {
        foreach (var tween in tweens.ToArray()) tween.Step(Time.deltaTime);
        tweens.RemoveAll(t => t.done);
    }

    static float Lerp(float from, float to, float e) => from * (1 - e) + to * e;

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) =>
        Add(gameObject, time, e => callOnUpdate(Lerp(from, to, e)));

    public static LTDescr scale(RectTransform rt, Vector3 to, float time)
    {
        var from = rt.localScale;
        return Add(rt.gameObject, time, e => rt.localScale = from * (1 - e) + to * e);
    }

    public static LTDescr moveX(RectTransform rt, float to, float time)
    {
        var from = rt.anchoredPosition.x;
        return Add(rt.gameObject, time, e => rt.anchoredPosition = new Vector2(Lerp(from, to, e), rt.anchoredPosition.y));
    }

    public static LTDescr moveY(RectTransform rt, float to, float time)
    {
        var from = rt.anchoredPosition.y;
        return Add(rt.gameObject, time, e => rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, Lerp(from, to, e)));
    }

    // Turns the RectTransform by `to` degrees about z, from its current angle.
    public static LTDescr rotate(RectTransform rt, float to, float time) => rotateAroundLocal(rt, Vector3.forward, to, time);

    public static LTDescr rotateAroundLocal(RectTransform rt, Vector3 axis, float add, float time)
    {
        var from = rt.localEulerAngles;
        return Add(rt.gameObject, time, e => rt.localEulerAngles = from + axis * (add * e));
    }

    // Fades the alpha of the RectTransform's Image.
    public static LTDescr alpha(RectTransform rt, float to, float time)
    {
        var image = rt.GetComponent<Image>();
        var from = image.color.a;
        return Add(rt.gameObject, time, e =>
        {
            var color = image.color;
            color.a = Lerp(from, to, e);
            image.color = color;
        });
    }

    public static LTDescr delayedCall(float delayTime, Action callback) => Add(null, delayTime, null).setOnComplete(callback);

    public static void cancel(GameObject gameObject)
    {
        if (updater != null) foreach (var tween in updater.tweens) if (ReferenceEquals(tween.gameObject, gameObject)) tween.done = true;
    }

    public static void cancelAll()
    {
        if (updater != null) foreach (var tween in updater.tweens) tween.done = true;
    }
}

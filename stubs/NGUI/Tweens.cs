// Stand-in for NGUI's tweens: one tweener of a kind per object, run over its duration, then its
// onFinished delegates.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    private float elapsed;

    protected abstract void Sample(float factor);

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
        tween.duration = duration;
        tween.elapsed = 0;
        tween.enabled = true;
        if (duration <= 0)
        {
            tween.Sample(1);
            tween.enabled = false;
        }
        return tween;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        Sample(Mathf.Clamp01(elapsed / duration));
        if (elapsed >= duration)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }
}

public class TweenAlpha : UITweener
{
    private float from;
    private float to;

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        UIWidget widget = go.GetComponent<UIWidget>();
        TweenAlpha tween = go.GetComponent<TweenAlpha>() ?? go.AddComponent<TweenAlpha>();
        tween.from = widget == null ? alpha : widget.alpha;
        tween.to = alpha;
        return Begin<TweenAlpha>(go, duration);
    }

    protected override void Sample(float factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.alpha = from + (to - from) * factor;
        }
    }
}

public class TweenScale : UITweener
{
    private Vector3 from;
    private Vector3 to;

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = go.GetComponent<TweenScale>() ?? go.AddComponent<TweenScale>();
        tween.from = go.transform.localScale;
        tween.to = scale;
        return Begin<TweenScale>(go, duration);
    }

    protected override void Sample(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}

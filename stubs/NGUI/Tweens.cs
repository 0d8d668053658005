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

    /// <summary>The object's tweener of that kind, made if it has none, set to run from the start.</summary>
    protected static T Prepare<T>(GameObject go, float duration) where T : UITweener
    {
        T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
        tween.duration = duration;
        tween.elapsed = 0;
        return tween;
    }

    /// <summary>Runs over the duration; with none, ends at once.</summary>
    protected void Play()
    {
        enabled = true;
        if (duration <= 0)
        {
            Sample(1);
            enabled = false;
        }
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
        TweenAlpha tween = Prepare<TweenAlpha>(go, duration);
        tween.from = widget == null ? alpha : widget.alpha;
        tween.to = alpha;
        tween.Play();
        return tween;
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
        TweenScale tween = Prepare<TweenScale>(go, duration);
        tween.from = go.transform.localScale;
        tween.to = scale;
        tween.Play();
        return tween;
    }

    protected override void Sample(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}

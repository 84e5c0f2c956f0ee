using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tween from 0 to 1 over duration after startDelay; the base class only waits.
/// Animations chained by Sequence start one after another on the same object, and may loop.
/// </summary>
public class TweenAnimation : UIAnimation
{
    public float duration;
    public float startDelay;
    public Interpolator interpolator;

    private TweenAnimation mNext;

    public static void Sequence(params TweenAnimation[] animations)
    {
        for (int i = 0; i + 1 < animations.Length; i++)
        {
            animations[i].mNext = animations[i + 1];
        }
    }

    public static void Sequence(List<TweenAnimation> animations)
    {
        Sequence(animations.ToArray());
    }

    public void Start(GameObject go)
    {
        Begin(go.transform);
    }

    protected override bool Apply(float elapsed)
    {
        float time = elapsed - startDelay;
        if (time < 0f)
        {
            return true;
        }
        float t = duration <= 0f ? 1f : Mathf.Min(1f, time / duration);
        float value = interpolator != null ? interpolator.Interpolate(t) : t;
        DoTransform(value, mTarget);
        return t < 1f;
    }

    protected override void OnEnd()
    {
        if (mNext != null && mTarget != null)
        {
            mNext.Start(mTarget.gameObject);
        }
    }

    protected virtual void DoTransform(float t, Transform tr)
    {
    }
}

using System;
using UnityEngine;

/// <summary>
/// An animation of a transform, advanced every frame by UIAnimationManager.
/// endListener is called once when it ends.
/// </summary>
public abstract class UIAnimation
{
    public Action<UIAnimation> endListener;

    protected Transform mTarget;
    protected float mElapsed;

    public bool isRunning { get; private set; }

    protected void Begin(Transform target)
    {
        mTarget = target;
        mElapsed = 0f;
        isRunning = true;
        UIAnimationManager.Add(this);
    }

    /// <summary>
    /// Advances the animation; returns false once it has ended.
    /// </summary>
    public bool Update(float deltaTime)
    {
        if (!isRunning)
        {
            return false;
        }
        if (mTarget == null)
        {
            isRunning = false;
            return false;
        }
        mElapsed += deltaTime;
        if (Apply(mElapsed))
        {
            return true;
        }
        isRunning = false;
        if (endListener != null)
        {
            endListener(this);
        }
        OnEnd();
        return false;
    }

    /// <summary>
    /// Shows the animation at that time; returns false when the time is past its end.
    /// </summary>
    protected abstract bool Apply(float elapsed);

    protected virtual void OnEnd()
    {
    }
}

using UnityEngine;

/// <summary>
/// Moves an object's local position from one point to another.
/// </summary>
public class TranslateAnimation : TweenAnimation
{
    private Vector2 mFrom;
    private Vector2 mTo;

    public TranslateAnimation(float fromX, float fromY, float toX, float toY)
    {
        mFrom = new Vector2(fromX, fromY);
        mTo = new Vector2(toX, toY);
    }

    protected override void DoTransform(float t, Transform tr)
    {
        Vector3 p = tr.localPosition;
        tr.localPosition = new Vector3(Mathf.Lerp(mFrom.x, mTo.x, t), Mathf.Lerp(mFrom.y, mTo.y, t), p.z);
    }
}

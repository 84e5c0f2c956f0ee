/*
 * Routes one drag gesture to either a horizontal or a vertical ScrollRect, choosing by which axis
 * moved farther between the press and the start of the drag. OnBeginDrag picks the direction,
 * stores it in draggingDirection and records the start position. OnDrag clears the other axis of
 * the delta and pins that axis of the position to its start value before forwarding. OnEndDrag
 * forwards to the chosen rect and resets the direction to NULL, so the three calls must come in
 * begin, drag, end order.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 横竖道具条滑动的优先级处理
/// </summary>
public class DragEventSyn : MonoBehaviour, IEndDragHandler, IDragHandler, IBeginDragHandler
{
    /// <summary>
    /// 横向滑动ScrollRect
    /// </summary>
    public ScrollRect mHorizontalScrollRect;

    /// <summary>
    /// 竖向滑动ScrollRect
    /// </summary>
    public ScrollRect mVerticalScrollRect;

    /// <summary>
    /// 滑动内容的方向
    /// </summary>
    private ORIENTION draggingDirection = ORIENTION.NULL;

    /// <summary>
    /// Pointer position at drag start; OnDrag pins the unused axis to this value.
    /// </summary>
    Vector2 startingValue;

    public void OnEndDrag(PointerEventData eventData)
    {
        if (draggingDirection == ORIENTION.HORIZONTION)
        {
            mHorizontalScrollRect.OnEndDrag(eventData);
        }
        else
        {
            // Any direction other than horizontal, including NULL, goes to the vertical rect.
            mVerticalScrollRect.OnEndDrag(eventData);
        }
        draggingDirection = ORIENTION.NULL;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        float xAbs = Mathf.Abs(eventData.position.x - eventData.pressPosition.x);
        float yAbs = Mathf.Abs(eventData.position.y - eventData.pressPosition.y);
        // A tie goes vertical: a move of 3 on x and 3 on y is not strictly greater, so VERTICAL is
        // chosen.
        if (xAbs > yAbs)
        {
            draggingDirection = ORIENTION.HORIZONTION;
        }
        else
        {
            draggingDirection = ORIENTION.VERTICAL;
        }

        if (draggingDirection == ORIENTION.HORIZONTION)
        {
            //激活横向滑动和拦截竖向滑动
            mHorizontalScrollRect.horizontal = true;
            mHorizontalScrollRect.OnBeginDrag(eventData);
        }
        else
        {
            //激活竖向滑动和拦截横向滑动
            mHorizontalScrollRect.horizontal = false;
            mVerticalScrollRect.OnBeginDrag(eventData);
        }
        startingValue = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 delta = eventData.delta;
        Vector2 position = eventData.position;

        // Example: a horizontal drag with delta (5, 2) is forwarded as (5, 0), and y stays at the
        // start y, so the horizontal rect sees no vertical motion.
        if (draggingDirection == ORIENTION.HORIZONTION)
        {
            delta.y = 0;
            position.y = startingValue.y;
        }
        else
        {
            delta.x = 0;
            position.x = startingValue.x;
        }
        // The same eventData object is changed in place, so anything reading this event afterwards
        // sees the clamped values.
        eventData.delta = delta;
        eventData.position = position;

        if (draggingDirection == ORIENTION.HORIZONTION)
        {
            mHorizontalScrollRect.OnDrag(eventData);
        }
        else
        {
            mVerticalScrollRect.OnDrag(eventData);
        }
    }

    enum ORIENTION
    {
        HORIZONTION = 0,
        VERTICAL = 1,
        NULL = 2
    }
}

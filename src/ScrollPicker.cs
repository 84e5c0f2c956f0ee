/*
 * Horizontal ScrollRect that snaps so one child sits centered in the viewport, tracks which child
 * is focused, and animates toward a chosen child. Each frame, Update sets the focus to the child
 * nearest the viewport center and, while scrollingToItem is set, steps
 * horizontalNormalizedPosition toward targetPosition. ScrollToItem sets the target and the title.
 * At drag end the velocity picks a neighbouring child, and the picker snaps to it. Prev and next
 * buttons found in Start call ScrollToItem with clamped indices, and childrenContainers must be
 * rebuilt through OnContentChange or AddAllChildren whenever the content changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollPicker : ScrollRect
{
    /// <summary>
    /// Set by AddAllChildren to half the viewport minus half a child, so the first and last child
    /// can both reach the center.
    /// </summary>
    private float paddingLeft;
    private float paddingRight;

    private List<GameObject> childrenContainers = new List<GameObject>();
    /// <summary>
    /// Pixels moved per frame; Update turns this into a normalized step.
    /// </summary>
    private const float scrollingToItemSpeed = 80f;

    /// <summary>
    /// Index of the child nearest the viewport center, written by UpdateFocusedItem and FocusIndex.
    /// </summary>
    private int mFocusedIndex;
    private bool scrollingToItem = false;
    private bool dragging = false;
    private float targetPosition;

    public int focusedIndex
    {
        get { return mFocusedIndex; }
    }

    /// <summary>
    /// Invoked with the new index each time the focused child changes.
    /// </summary>
    public Action<int> onItemFocused { get; set; }
    public int m_It;

    public GameObject m_PreButton;
    public GameObject m_NextButton;
    public GameObject m_Title;

    protected override void Start()
    {
        base.Start();
        // Caches the current content children in order; later changes to content are not seen
        // until OnContentChange runs.
        childrenContainers.Clear();
        for (int i = 0; i < content.transform.childCount; i++)
        {
            childrenContainers.Add(content.transform.GetChild(i).gameObject);
        }
        m_PreButton = SceneUtil.FindChild(gameObject, "gift_button_left");
        m_PreButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Clamped at 0, so pressing prev on the first item only re-targets that item.
            int preIndex = Mathf.Max(mFocusedIndex - 1, 0);
            ScrollToItem(preIndex);
        });
        m_NextButton = SceneUtil.FindChild(gameObject, "gift_button_right");
        m_NextButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Clamped to the last index: with 5 items and focus 4, next stays 4.
            int nextIndex = Mathf.Min(mFocusedIndex + 1, childrenContainers.Count - 1);
            ScrollToItem(nextIndex);
        });
        SetTitle(mFocusedIndex);
    }
    public void OnContentChange()
    {
        childrenContainers.Clear();
        for (int i = 0; i < content.transform.childCount; i++)
        {
            // Destroyed children compare equal to null through Unity's == overload, so they are
            // skipped.
            if (content.transform.GetChild(i).gameObject != null)
            {
                childrenContainers.Add(content.transform.GetChild(i).gameObject);
            }
        }
        // With no children, focus, scroll target and title are left unchanged.
        if ( content.transform.childCount != 0)
        {
            UpdateFocusedItem();
            ScrollToItem(mFocusedIndex);
            SetTitle(mFocusedIndex);
        }
    }
    void Update()
    {
        UpdateFocusedItem();

        if (scrollingToItem)
        {
            // The step is frame-based: content 800 wide gives 80/800 = 0.1 per frame, so the speed
            // depends on frame rate.
            float speedNormalizedPosition = scrollingToItemSpeed / content.rect.width;

            if (horizontalNormalizedPosition < targetPosition)
            {
                // Min and Max stop the step from overshooting, and reaching the target ends the
                // animation.
                horizontalNormalizedPosition = Mathf.Min(horizontalNormalizedPosition + speedNormalizedPosition, targetPosition);
                if (Mathf.Approximately(horizontalNormalizedPosition, targetPosition))
                {
                    scrollingToItem = false;
                }
            }
            else
            {
                horizontalNormalizedPosition = Mathf.Max(horizontalNormalizedPosition - speedNormalizedPosition, targetPosition);
                if (Mathf.Approximately(horizontalNormalizedPosition, targetPosition))
                {
                    scrollingToItem = false;
                }
            }
        }
    }

    private void UpdateFocusedItem()
    {
        // Find the closest item to the center of viewport.
        int closestIndex = -1;
        float closestDistance = float.PositiveInfinity;

        for (int i = 0; i < childrenContainers.Count; i++)
        {
            if (childrenContainers[i] == null)
            {
                continue;
            }
            float dist = DistFromChildToCenterOfViewPort(i);
            if (dist < closestDistance)
            {
                closestIndex = i;
                closestDistance = dist;
            }
        }
        // -1 means no live child was found; the callback fires only when the focus actually
        // changes.
        if ((closestIndex != -1) && (closestIndex != focusedIndex))
        {
            mFocusedIndex = closestIndex;
            OnItemFocused(closestIndex);
        }
    }

    public void ScrollToItem(int index)
    {
        SetTitle(index);
        targetPosition = CalcNormalizedPosition(index);

        // If the target is already reached, no animation is started.
        if (!Mathf.Approximately(targetPosition, horizontalNormalizedPosition))
        {
            scrollingToItem = true;
        }
    }

    public void AddAllChildren(List<GameObject> children)
    {
        // Appends to the entries already there, and the loop below lays out all of them, old and
        // new.
        childrenContainers.AddRange(children);

        if (children.Count > 0)
        {
            float childWidth = children[0].GetComponent<RectTransform>().rect.width;

            // Example: viewport 600 and child 200 give padding 200 on each side, so 3 children
            // make content 200*3+400 = 1000 wide.
            paddingLeft = paddingRight = viewport.rect.width * 0.5f - childWidth * 0.5f;
            float newContentWidth = childWidth * children.Count + paddingLeft + paddingRight;

            content.offsetMax = new Vector2(newContentWidth, content.offsetMax.y);
            float currentAnchor = paddingLeft;

            foreach (GameObject go in childrenContainers)
            {
                var rectTransform = go.GetComponent<RectTransform>();
                // Each child is anchored at its own center as a fraction of content width: in the
                // example, the first child sits at (200+100)/1000 = 0.3 and the second at 0.5.
                rectTransform.anchorMax = rectTransform.anchorMin = new Vector2((currentAnchor + rectTransform.rect.width * 0.5f) / content.rect.width, 0.5f);
                // Offsets of half the size around the anchor keep each child at its own width and
                // height.
                rectTransform.offsetMin = new Vector2(-rectTransform.rect.width * 0.5f, -rectTransform.rect.height * 0.5f);
                rectTransform.offsetMax = new Vector2(rectTransform.rect.width * 0.5f, rectTransform.rect.height * 0.5f);

                currentAnchor += rectTransform.rect.width;
            }
        }
    }

    public void RemoveAllChildren()
    {
        childrenContainers.Clear();
        // DetachChildren unparents the children without destroying them.
        content.DetachChildren();
    }

    public void FocusIndex(int index)
    {
        // Jumps at once; since the target equals the new position, any running animation stops on
        // the next Update.
        targetPosition = horizontalNormalizedPosition = CalcNormalizedPosition(index);
        mFocusedIndex = index;
    }

    public GameObject GetItem(int index)
    {
        return childrenContainers[index];
    }

    private float CalcNormalizedPosition(int index)
    {
        float viewWidth = viewport.rect.width;
        float scrollWidth = content.rect.width;
        // Child x measured from the left edge of the content rect.
        float posX = childrenContainers[index].transform.localPosition.x - (content.rect.center.x - content.rect.width * 0.5f);

        // Example: content 1000, viewport 600 and a child centered at 500 give (500-300)/400 =
        // 0.5; a child at 300 gives 0 and one at 700 gives 1.
        return (posX - viewWidth * 0.5f) / (scrollWidth - viewWidth);
    }

    private float DistFromChildToCenterOfViewPort(int index)
    {
        var viewportCenterX = viewport.rect.center.x;
        var childContainer = childrenContainers[index];
        if (childContainer == null)
        {
            Debug.Log("DistFromChildToCenterOfViewPort, child is null, index = " + index);
            // MaxValue keeps a missing child from ever being the closest.
            return float.MaxValue;
        }
        // Converts the child's world position into viewport space so it can be compared with the
        // viewport center x.
        var childPositionInViewportSpace = viewport.InverseTransformPoint(childContainer.transform.position);
        return Mathf.Abs(viewportCenterX - childPositionInViewportSpace.x);
    }

    private void OnItemFocused(int index)
    {
        if (onItemFocused != null)
        {
            onItemFocused(index);
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
        // A user drag cancels any snap animation in progress.
        scrollingToItem = false;

        base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        dragging = false;

        int nextIndex = GetNextIndex();
        int index;
        if (nextIndex == mFocusedIndex)
        {
            index = mFocusedIndex;
        } else
        {
            var currentDist = DistFromChildToCenterOfViewPort(mFocusedIndex);

            var nextDist = DistFromChildToCenterOfViewPort(nextIndex);

            // Moves to the next item unless it is more than ten times farther away: with current
            // at 50, next at 400 gives 40 < 50 and switches, while next at 600 gives 60 and stays.
            if (0.1f * nextDist < currentDist)
            {
                index = nextIndex;
            }
            else
            {
                index = mFocusedIndex;
            }
        }
        ScrollToItem(index);
    }

    private int GetNextIndex()
    {
        int nextIndex;
        // A speed of 1 or less keeps the current item; positive x velocity goes to the previous
        // item and negative x velocity to the next.
        if (Mathf.Abs(velocity.x) <= 1f)
        {
            nextIndex = mFocusedIndex;
        }
        else if (velocity.x > 0f)
        {
            nextIndex = mFocusedIndex - 1;
        }
        else
        {
            nextIndex = mFocusedIndex + 1;
        }
        // Bounds are checked against the content's child count, not the cached list.
        var valid = (nextIndex >= 0) && (nextIndex < content.transform.childCount);
        return valid ? nextIndex : mFocusedIndex;
    }

    enum ContainerType
    {
        Start,
        Middle,
        End
    }

    private void SetTitle(int index)
    {
        // Shows a one-based position, so index 2 of 5 children reads 3/5.
        SceneUtil.SetText(SceneUtil.FindChild(gameObject, "gift_content_title"), (index + 1) + "/" + content.transform.childCount);

        // The bool cast checks that the Unity object still exists; prev is hidden at the first
        // index and next at the last.
        if ((bool)m_PreButton)
        {
            m_PreButton.SetActive(!(index == 0));
        }
        if ((bool)m_NextButton)
        {
            m_NextButton.SetActive(!(index == content.transform.childCount - 1));
        }
    }
}

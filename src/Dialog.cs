/*
 * A layer that reports itself as a dialog and hands each allowed click to its listener delegate,
 * and that can put dark mask images around a target. The mask code grows the target's rect by a
 * margin, converts its corners into the dialog's own local space, cuts the screen rect on one side
 * of them, and adds an Image child behind the dialog's content. AddMaskAround calls it for all
 * four sides, so the masks frame the target and leave a hole over it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A translucent layer whose clicks go to its listener. Masks darken the screen around a target (guides).
/// </summary>
public class Dialog : LayerMain
{
    /// <summary>
    /// The colour string given to ColorUtil.HexToColor for every mask unless the obsolete overload
    /// is passed another.
    /// </summary>
    private const string MASK_COLOR = "0xB2000000";

    public OnDialogClickDelegate listener;

    public override bool IsDialog()
    {
        return true;
    }

    /// <summary>
    /// Clicks are dropped while CanClick() is false, and do nothing without a listener.
    /// </summary>
    public override void OnClick(GameObject go)
    {
        if (!CanClick())
        {
            return;
        }
        if (listener != null)
        {
            listener(this, go);
        }
    }

    public void Dismiss()
    {
        // Pops only when this dialog is the top layer, so dismissing a dialog that lies under
        // another layer, or dismissing it twice, leaves the stack alone.
        if (m_GameMain != null && m_GameMain.GetCurrentLayer() == this)
        {
            m_GameMain.PopLayer();
        }
    }

    /// <summary>
    /// Covers the side of the screen that lies beyond the target's edge, grown by size.
    /// </summary>
    public GameObject AddMask(RectTransform target, Vector2 size, MaskType type)
    {
        return AddMask(target, size, type, MASK_COLOR);
    }

    private GameObject AddMask(RectTransform target, Vector2 size, MaskType type, string color)
    {
        RectTransform self = transform as RectTransform;
        Rect screen = self.rect;
        Rect r = target.rect;
        // The target's corners, grown by size on every side, go through world space into the
        // dialog's local space, the same space as screen.
        Vector3 min = self.InverseTransformPoint(target.TransformPoint(new Vector3(r.xMin - size.x, r.yMin - size.y, 0f)));
        Vector3 max = self.InverseTransformPoint(target.TransformPoint(new Vector3(r.xMax + size.x, r.yMax + size.y, 0f)));
        Rect mask;
        switch (type)
        {
            case MaskType.Top:
                mask = new Rect(screen.xMin, max.y, screen.width, screen.yMax - max.y);
                break;
            case MaskType.Bottom:
                mask = new Rect(screen.xMin, screen.yMin, screen.width, min.y - screen.yMin);
                break;
            case MaskType.Left:
                mask = new Rect(screen.xMin, min.y, min.x - screen.xMin, max.y - min.y);
                break;
            default:
                mask = new Rect(max.x, min.y, screen.xMax - max.x, max.y - min.y);
                break;
        }

        GameObject go = new GameObject("mask_" + type.ToString().ToLower(), typeof(RectTransform));
        go.transform.SetParent(transform, false);
        // As the first sibling the mask draws beneath the dialog's other children.
        go.transform.SetAsFirstSibling();
        RectTransform rt = go.transform as RectTransform;
        // A target that reaches past a screen edge would give a negative size there, so it is
        // clamped to an empty mask.
        rt.sizeDelta = new Vector2(Mathf.Max(0f, mask.width), Mathf.Max(0f, mask.height));
        rt.anchoredPosition = mask.center;
        go.AddComponent<Image>().color = ColorUtil.HexToColor(color);
        return go;
    }

    /// <summary>
    /// Masks on all four sides of the target.
    /// </summary>
    public void AddMaskAround(RectTransform target, Vector2 size)
    {
        AddMaskAround(target, size, MASK_COLOR);
    }

    [Obsolete("Use AddMaskAround(target, size); the colour is the dialog's own.")]
    public void AddMaskAround(RectTransform target, Vector2 size, string color)
    {
        if (color == null)
        {
            color = MASK_COLOR;
        }
        AddMask(target, size, MaskType.Top, color);
        AddMask(target, size, MaskType.Bottom, color);
        AddMask(target, size, MaskType.Left, color);
        AddMask(target, size, MaskType.Right, color);
    }
}

/*
 * Finds descendants by name and sets UI properties on GameObjects: text, color, sprite, click
 * listener, stored int, layer and stretch. FindChild goes through the recursive
 * FindChildTransform, and SetTitle combines FindChild with SetText, which finds its Text through
 * GetText. SetText, SetColor and SetImage do nothing on a null object or a missing component,
 * while GetTagData and SetTagData expect a non-null object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SceneUtil
{
    /// <summary>
    /// The first object of that name below go (depth first, inactive ones too), or null.
    /// </summary>
    public static GameObject FindChild(GameObject go, string name)
    {
        if (go == null)
        {
            return null;
        }
        // The search starts at go's children, so go itself is never returned even when its own
        // name matches.
        Transform t = FindChildTransform(go.transform, name);
        return t == null ? null : t.gameObject;
    }

    public static Transform FindChildTransform(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            // Recursing before trying the next sibling makes the search depth first: if children A
            // and B both have a descendant named x, the x under A wins over the one under B.
            Transform found = FindChildTransform(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static RectTransform FindChildRectTransform(Transform parent, string name)
    {
        return FindChildTransform(parent, name) as RectTransform;
    }

    private static Text GetText(GameObject go)
    {
        if (go == null)
        {
            return null;
        }
        Text text = go.GetComponent<Text>();
        // The object's own Text wins; otherwise the first Text below it is used, and
        // GetComponentInChildren without arguments skips inactive children.
        return text != null ? text : go.GetComponentInChildren<Text>();
    }

    public static void SetText(GameObject go, string text)
    {
        Text t = GetText(go);
        if (t != null)
        {
            t.text = text;
        }
    }

    /// <summary>
    /// Sets the text of the object's "title" child, or of its first text.
    /// </summary>
    public static void SetTitle(GameObject go, string title)
    {
        GameObject titleObject = FindChild(go, "title");
        // When a "title" object exists but no Text is found on it or its active children, nothing
        // is set, since go is not tried in that case.
        SetText(titleObject != null ? titleObject : go, title);
    }

    public static void SetColor(GameObject go, Color color)
    {
        // Graphic is the base of both Text and Image, so this tints whichever of them the object
        // carries.
        Graphic graphic = go == null ? null : go.GetComponent<Graphic>();
        if (graphic != null)
        {
            graphic.color = color;
        }
    }

    public static void SetImage(GameObject go, Sprite sprite)
    {
        Image image = go == null ? null : go.GetComponent<Image>();
        if (image != null)
        {
            image.sprite = sprite;
        }
    }

    public static int GetTagData(GameObject go)
    {
        TagData tagData = go.GetComponent<TagData>();
        // A missing TagData reads as 0, so a stored 0 and no data look the same.
        return tagData == null ? 0 : tagData.data;
    }

    public static void SetTagData(GameObject go, int data)
    {
        TagData tagData = go.GetComponent<TagData>();
        if (tagData == null)
        {
            tagData = go.AddComponent<TagData>();
        }
        tagData.data = data;
    }

    /// <summary>
    /// Makes go a button that calls onClick(go). With keepListeners false, listeners attached before are dropped.
    /// </summary>
    public static void AttachNguiButton(GameObject go, Action<GameObject> onClick, bool keepListeners = true)
    {
        if (go == null)
        {
            return;
        }
        Button button = go.GetComponent<Button>();
        if (button == null)
        {
            button = go.AddComponent<Button>();
        }
        if (button.onClick == null)
        {
            button.onClick = new Button.ButtonClickedEvent();
        }
        else if (!keepListeners)
        {
            button.onClick.RemoveAllListeners();
        }
        // The lambda passes go to onClick. With keepListeners true, every call adds one more
        // listener, so two calls run onClick twice per click.
        button.onClick.AddListener(() => onClick(go));
    }

    /// <summary>
    /// Destroys the children of go (and their children) that carry the tag.
    /// </summary>
    public static void DestroyChildrenByTag(GameObject go, string tag)
    {
        // The loop walks the indices backwards. A tagged child is destroyed with its whole
        // subtree, so its descendants are not searched.
        for (int i = go.transform.childCount - 1; i >= 0; i--)
        {
            Transform child = go.transform.GetChild(i);
            if (child.gameObject.CompareTag(tag))
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
            else
            {
                DestroyChildrenByTag(child.gameObject, tag);
            }
        }
    }

    public static void SetLayerInViewTree(Transform t, int layer)
    {
        t.gameObject.layer = layer;
        for (int i = 0; i < t.childCount; i++)
        {
            SetLayerInViewTree(t.GetChild(i), layer);
        }
    }

    /// <summary>
    /// After attaching to the canvas: unit scale, and with fillParent, stretched over the whole parent.
    /// </summary>
    public static void ResetTransformOnAttachToCanvas(GameObject go, bool fillParent)
    {
        // Scale is reset for any transform, but stretching needs a RectTransform. Anchors at 0 and
        // 1 with zero offsets make the rect equal to the parent's, for example 800x600 in an
        // 800x600 parent.
        RectTransform rt = go.transform as RectTransform;
        go.transform.localScale = Vector3.one;
        if (rt != null && fillParent)
        {
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
        }
    }
}

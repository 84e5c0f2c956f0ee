using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the UI objects of the scene and the prefabs: what the engine's scene files would hold.
/// </summary>
public static class UIBuilder
{
    private static GameObject sPrefabRoot;

    public static GameObject Node(GameObject parent, string name, float x = 0f, float y = 0f, float width = 100f, float height = 100f)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        RectTransform rt = go.transform as RectTransform;
        if (parent != null)
        {
            rt.SetParent(parent.transform, false);
        }
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(width, height);
        return go;
    }

    /// <summary>
    /// A node that fills its parent.
    /// </summary>
    public static GameObject Stretch(GameObject parent, string name)
    {
        GameObject go = Node(parent, name);
        RectTransform rt = go.transform as RectTransform;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;
        rt.anchoredPosition = Vector2.zero;
        return go;
    }

    public static Text Label(GameObject parent, string name, string text, float x = 0f, float y = 0f)
    {
        Text label = Node(parent, name, x, y, 300f, 80f).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static Image Picture(GameObject parent, string name, float x = 0f, float y = 0f, float width = 100f, float height = 100f)
    {
        return Node(parent, name, x, y, width, height).AddComponent<Image>();
    }

    public static GameObject Button(GameObject parent, string name, float x = 0f, float y = 0f, float width = 160f, float height = 120f)
    {
        GameObject go = Node(parent, name, x, y, width, height);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        return go;
    }

    /// <summary>
    /// A prefab: kept under an inactive root outside the scene, and registered for Resources.Load when a path is given.
    /// </summary>
    public static GameObject Prefab(string name, string path = null)
    {
        if (sPrefabRoot == null)
        {
            sPrefabRoot = new GameObject("Prefabs");
            sPrefabRoot.SetActive(false);
        }
        GameObject go = Node(sPrefabRoot, name, 0f, 0f, 1080f, 1920f);
        if (path != null)
        {
            Resources.RegisterPrefab(path, go);
        }
        return go;
    }

    /// <summary>
    /// A coin-text and coin-icon pair as the layers show them.
    /// </summary>
    public static Text Coins(GameObject parent, float x, float y)
    {
        Node(parent, "coin_icon", x - 120f, y, 80f, 80f).AddComponent<Image>();
        Button(parent, "coin_add", x + 140f, y, 80f, 80f);
        return Label(parent, "coin_text", "0", x, y);
    }

    /// <summary>
    /// A simple dialog prefab at UIRes/Dialog/&lt;name&gt;, with the buttons its callers look for.
    /// </summary>
    public static GameObject GeneralDialogPrefab(string name, string content, params string[] buttons)
    {
        return DialogPrefab<GeneralDialog>(name, "UIRes/Dialog/" + name, content, buttons);
    }

    public static GameObject DialogPrefab<T>(string name, string path, string content, params string[] buttons) where T : Dialog
    {
        GameObject go = Prefab(name, path);
        Label(go, "content", content, 0f, 200f);
        for (int i = 0; i < buttons.Length; i++)
        {
            Button(go, buttons[i], (i - (buttons.Length - 1) / 2f) * 300f, -200f);
        }
        T dialog = go.AddComponent<T>();
        dialog.m_DestroyOnClose = true;
        return go;
    }

    /// <summary>
    /// Blank placeholder sprites named prefix + index (the art is not here).
    /// </summary>
    public static Sprite[] BlankSprites(string prefix, int count)
    {
        Sprite[] sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            sprites[i].name = prefix + i;
        }
        return sprites;
    }

    public static SpriteGroup Sprites(GameObject parent, string name, int count)
    {
        SpriteGroup group = Node(parent, name).AddComponent<SpriteGroup>();
        group.m_Sprites = BlankSprites(name + "_", count);
        return group;
    }

    /// <summary>
    /// An inactive node showing a text, e.g. the praise word.
    /// </summary>
    public static GameObject Hidden(GameObject parent, string name, float x = 0f, float y = 0f)
    {
        GameObject go = Label(parent, name, string.Empty, x, y).gameObject;
        go.SetActive(false);
        return go;
    }
}

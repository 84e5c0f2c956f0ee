/*
 * Loads prefabs, sprites and JSON sheets from Unity Resources paths. A missing prefab is logged
 * only when the caller asks; a missing sheet is always logged.
 */
using SimpleJSON;
using UnityEngine;

public class ResourceManager
{
    public static GameObject LoadPrefab(string path, bool warnIfMissing)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        // This only logs; the null is still returned, so callers must handle it.
        if (prefab == null && warnIfMissing)
        {
            Debug.LogWarning("ResourceManager.LoadPrefab: cannot load " + path);
        }
        return prefab;
    }

    public static Sprite LoadSprite(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    /// <summary>
    /// A sheet is a text asset holding a JSON array of rows.
    /// </summary>
    public static JSONArray LoadSheet(string name)
    {
        TextAsset text = Resources.Load<TextAsset>(name);
        if (text == null)
        {
            Debug.LogWarning("ResourceManager.LoadSheet: cannot load " + name);
            // A missing sheet yields an empty array rather than null, so indexing code sees no
            // rows.
            return new JSONArray();
        }
        return JSON.Parse(text.text).AsArray;
    }
}

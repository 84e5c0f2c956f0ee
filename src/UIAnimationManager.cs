/*
 * Keeps every running UIAnimation in one list on a lazily created object and advances them all
 * once per frame by Time.deltaTime. UIAnimation.Begin registers animations through Add.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts the key-frame animations and advances every running animation each frame.
/// Named animations are loaded from Resources/Animations/&lt;name&gt;.
/// </summary>
public class UIAnimationManager : MonoBehaviour
{
    private static UIAnimationManager sInstance;
    private readonly List<UIAnimation> mAnimations = new List<UIAnimation>();

    private static UIAnimationManager Instance
    {
        get
        {
            // A destroyed manager compares equal to null, so it is rebuilt, and DontDestroyOnLoad
            // keeps it across scene loads.
            if (sInstance == null)
            {
                GameObject go = new GameObject("UIAnimationManager");
                sInstance = go.AddComponent<UIAnimationManager>();
                DontDestroyOnLoad(go);
            }
            return sInstance;
        }
    }

    public static void Add(UIAnimation animation)
    {
        if (!Instance.mAnimations.Contains(animation))
        {
            Instance.mAnimations.Add(animation);
        }
    }

    public static KeyFrameAnimation StartAnimation(TextAsset xml, Transform target)
    {
        KeyFrameAnimation animation = new KeyFrameAnimation(xml);
        animation.Start(target);
        return animation;
    }

    public static KeyFrameAnimation StartAnimation(string name, Transform target)
    {
        TextAsset xml = Resources.Load<TextAsset>("Animations/" + name);
        if (xml == null)
        {
            Debug.LogWarning("UIAnimationManager: no animation " + name);
            return null;
        }
        return StartAnimation(xml, target);
    }

    void Update()
    {
        // A copy of the list is walked because ending an animation can start the next one, which
        // calls Add on the list. Animations added this way advance from the next frame.
        foreach (UIAnimation animation in mAnimations.ToArray())
        {
            if (!animation.Update(Time.deltaTime))
            {
                // An animation that ended but restarted itself in its end listener or OnEnd is
                // running again, so it stays in the list.
                if (!animation.isRunning)
                {
                    mAnimations.Remove(animation);
                }
            }
        }
    }
}

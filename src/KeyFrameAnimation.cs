/*
 * Plays a keyframe animation parsed from XML on a Transform. The constructor reads the duration,
 * interpolator and frames once. Start saves the target's local position, scale and rotation, then
 * begins the run. Each Apply turns elapsed time into progress, eases it, finds the two frames
 * around it and blends them onto the target. OnEnd puts the saved transform back and starts
 * nextAnimation if one is set. Start must run first, because the saved values are the base for
 * every frame.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

/// <summary>
/// An animation read from XML:
/// &lt;animation duration="0.3" interpolator="ease-out 2"&gt;&lt;frame time="0" x="0" y="0" scale="1" rotation="0"/&gt;...&lt;/animation&gt;
/// Frame times run from 0 to 1; x and y move from the start position, scale multiplies the start scale.
/// nextAnimation, when set, follows on the same object.
/// </summary>
public class KeyFrameAnimation : UIAnimation
{
    /// <summary>
    /// A single keyframe; missing attributes leave position and rotation at 0 and scale at 1.
    /// </summary>
    private class Frame
    {
        public float time;
        public float x;
        public float y;
        public float scale = 1f;
        public float rotation;
    }

    public TextAsset nextAnimation;

    private readonly List<Frame> mFrames = new List<Frame>();
    private float mDuration;
    private Interpolator mInterpolator;
    private Vector3 mStartPosition;
    private Vector3 mStartScale;
    private Quaternion mStartRotation;

    public KeyFrameAnimation(TextAsset xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml.text);
        XmlElement root = doc.DocumentElement;
        mDuration = ReadFloat(root, "duration", 0f);
        mInterpolator = InterpolatorFactory.Get(root.GetAttribute("interpolator"));
        // Frames are kept in document order, and the lookup in Apply assumes their times ascend.
        foreach (XmlElement e in root.GetElementsByTagName("frame"))
        {
            Frame frame = new Frame();
            frame.time = ReadFloat(e, "time", 0f);
            frame.x = ReadFloat(e, "x", 0f);
            frame.y = ReadFloat(e, "y", 0f);
            frame.scale = ReadFloat(e, "scale", 1f);
            frame.rotation = ReadFloat(e, "rotation", 0f);
            mFrames.Add(frame);
        }
    }

    private static float ReadFloat(XmlElement e, string name, float defaultValue)
    {
        float value;
        // The invariant culture makes "0.3" parse the same on every device locale; an absent or
        // malformed attribute gives the default.
        return float.TryParse(e.GetAttribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }

    public void Start(Transform target)
    {
        mStartPosition = target.localPosition;
        mStartScale = target.localScale;
        mStartRotation = target.localRotation;
        Begin(target);
    }

    protected override bool Apply(float elapsed)
    {
        // A zero or negative duration jumps straight to the end and applies the final state in one
        // step.
        float t = mDuration <= 0f ? 1f : Mathf.Min(1f, elapsed / mDuration);
        // Without an interpolator, progress is linear.
        float v = mInterpolator != null ? mInterpolator.Interpolate(t) : t;
        if (mFrames.Count > 0)
        {
            Frame a = mFrames[0];
            Frame b = a;
            // Finds the frame pair around v: with frames at 0, 0.5 and 1 and v = 0.75, a stops at
            // the 0.5 frame and b at the 1 frame. If v is at or before the first frame, a and b
            // stay on that frame.
            for (int i = 1; i < mFrames.Count && a.time < v; i++)
            {
                b = mFrames[i];
                if (b.time >= v)
                {
                    break;
                }
                a = b;
            }
            // This is the blend inside the pair; in that example k = (0.75 - 0.5) / (1 - 0.5) =
            // 0.5. When a and b coincide, k is 1 and the frame is used as is.
            float k = b.time > a.time ? Mathf.Clamp01((v - a.time) / (b.time - a.time)) : 1f;
            float x = Mathf.Lerp(a.x, b.x, k);
            float y = Mathf.Lerp(a.y, b.y, k);
            float s = Mathf.Lerp(a.scale, b.scale, k);
            mTarget.localPosition = mStartPosition + new Vector3(x, y, 0f);
            mTarget.localScale = mStartScale * s;
            // Rotation is set absolutely about z rather than added to the saved start rotation,
            // unlike position and scale.
            mTarget.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Lerp(a.rotation, b.rotation, k)));
        }
        // Returns false once progress reaches 1.
        return t < 1f;
    }

    protected override void OnEnd()
    {
        // Without a target, nothing is restored or chained.
        if (mTarget == null)
        {
            return;
        }
        // Restoring first means a chained animation starts from the original transform, not from
        // the last frame.
        mTarget.localPosition = mStartPosition;
        mTarget.localScale = mStartScale;
        mTarget.localRotation = mStartRotation;
        if (nextAnimation != null)
        {
            UIAnimationManager.StartAnimation(nextAnimation, mTarget);
        }
    }
}

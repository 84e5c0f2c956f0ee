using UnityEngine;

/// <summary>
/// A flying coin: follows a bezier curve from its origin to the coin icon over a number of frames,
/// then tells its reach listener and destroys itself.
/// </summary>
public class AwingCoinController : MonoBehaviour
{
    public delegate void OnAwingCoinReach(bool playSound, int entrance, bool lastCoin);

    private Vector3 mOrigin;
    private Transform mTerminus;
    private Vector3 mControl;
    /// <summary>
    /// The length used if initBezier is never called. initBezier also restarts the flight at frame
    /// 0.
    /// </summary>
    private int mFrames = 30;
    private int mFrame;
    private int mEntrance;
    private bool mFirstAwingCoin;
    private bool mLastAwingCoin;
    private OnAwingCoinReach mReachListener;

    public void setOrigin(Transform origin)
    {
        mOrigin = origin.position;
    }

    public void setTerminus(Transform terminus)
    {
        mTerminus = terminus;
    }

    /// <summary>
    /// The number of frames the flight takes; the curve bends to the side of the way.
    /// </summary>
    public void initBezier(int frames)
    {
        // At least one frame, so Update never divides by zero.
        mFrames = Mathf.Max(1, frames);
        mFrame = 0;
        // setTerminus must come before this: without a terminus the end is the origin and the coin
        // stays where it is.
        Vector3 end = mTerminus != null ? mTerminus.position : mOrigin;
        Vector3 middle = (mOrigin + end) * 0.5f;
        Vector3 way = end - mOrigin;
        // The control point is moved off the middle by the way turned a quarter turn
        // counterclockwise, times 0.3: a way of (10,0) puts it 3 units above the middle.
        mControl = middle + new Vector3(-way.y, way.x, 0f) * 0.3f;
    }

    /// <summary>
    /// The entrance (layer) the coin flies for; it is handed back to the reach listener.
    /// </summary>
    public void setCurrentLayer(int entrance)
    {
        mEntrance = entrance;
    }

    public void setFirstAwingCoin(bool first)
    {
        mFirstAwingCoin = first;
    }

    public void setLastAwingCoin(bool last)
    {
        mLastAwingCoin = last;
    }

    public void setAwingCoinReachListener(OnAwingCoinReach listener)
    {
        mReachListener = listener;
    }

    void Update()
    {
        mFrame++;
        // With 25 frames, t runs 0.04, 0.08, ... 1.
        float t = Mathf.Min(1f, (float)mFrame / mFrames);
        // The end is read again each frame so the coin follows an icon that moves; the control
        // point stays fixed.
        Vector3 end = mTerminus != null ? mTerminus.position : mOrigin;
        float u = 1f - t;
        transform.position = mOrigin * (u * u) + mControl * (2f * u * t) + end * (t * t);
        if (mFrame < mFrames)
        {
            return;
        }
        if (mReachListener != null)
        {
            // The first coin's flag is passed as playSound, so only the first arrival asks for the
            // sound.
            mReachListener(mFirstAwingCoin, mEntrance, mLastAwingCoin);
        }
        Destroy(gameObject);
    }
}

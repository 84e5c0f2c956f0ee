using UnityEngine;

/// <summary>
/// Limits what the letter camera shows to a rectangle of a container (letters above the matrix stay hidden).
/// </summary>
public class CameraScissor : MonoBehaviour
{
    public RectTransform container { get; private set; }
    public Rect scissorRect { get; private set; }

    public void SetScissorRect(RectTransform rectContainer, Rect rect)
    {
        container = rectContainer;
        scissorRect = rect;
    }
}

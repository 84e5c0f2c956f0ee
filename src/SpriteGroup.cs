using UnityEngine;

/// <summary>
/// A set of sprites, e.g. the letters a to z.
/// </summary>
public class SpriteGroup : MonoBehaviour
{
    public Sprite[] m_Sprites;
}

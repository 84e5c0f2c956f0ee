using UnityEngine;

/// <summary>
/// An int kept on a GameObject (a button's index, a day's hash).
/// </summary>
public class TagData : MonoBehaviour
{
    public int data;
}

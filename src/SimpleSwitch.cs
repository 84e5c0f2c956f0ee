using UnityEngine;

/// <summary>
/// An on/off switch: shows m_On or m_Off.
/// </summary>
public class SimpleSwitch : MonoBehaviour
{
    public GameObject m_On;
    public GameObject m_Off;

    public void Switch(bool off)
    {
        m_On.SetActive(!off);
        m_Off.SetActive(off);
    }
}

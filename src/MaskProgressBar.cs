using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A progress bar from 0 to 100 shown by the fill of its bar image.
/// </summary>
public class MaskProgressBar : MonoBehaviour
{
    public int m_Progress;
    public Image m_Bar;

    public void SetProgress(int progress)
    {
        m_Progress = Mathf.Max(0, Mathf.Min(100, progress));
        if (m_Bar != null)
        {
            m_Bar.fillAmount = m_Progress / 100f;
        }
    }
}

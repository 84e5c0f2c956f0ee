/*
 * Base component for a screen or dialog layer driven by GameMain. Awake wires the clicks of every
 * child Button to OnClick. The empty virtual hooks let subclasses react to showing, hiding,
 * animations, messages, back presses, app pause and banner changes. Navigation calls are forwarded
 * to m_GameMain, which must be assigned before they are used.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A layer managed by GameMain (a LayerManager). Every Button under the layer calls OnClick.
/// </summary>
public class LayerMain : MonoBehaviour
{
    public TextAsset m_EnterAnimation;
    public TextAsset m_ExitAnimation;
    public TextAsset m_NormalAnimation;
    public bool m_DestroyOnClose;
    public bool m_BannerLayoutEnable;
    /// <summary>
    /// Not serialized, so it is set at run time rather than stored in the prefab.
    /// </summary>
    [System.NonSerialized]
    public int sortingOrder;

    public GameMain m_GameMain;

    public virtual void Awake()
    {
        foreach (Button button in GetComponentsInChildren<Button>())
        {
            // Only Buttons present when Awake runs are wired; ones added later get no OnClick.
            SceneUtil.AttachNguiButton(button.gameObject, OnClick);
        }
    }

    public virtual void OnClick(GameObject go)
    {
    }

    public virtual void OnShow()
    {
    }

    public virtual void OnHide()
    {
    }

    public virtual void OnTranslucentShow()
    {
    }

    public virtual void OnTranslucentHide()
    {
    }

    public virtual void OnEnterAnimationEnd()
    {
    }

    public virtual void OnExitAnimationStart()
    {
    }

    public virtual bool HandleMessage(Message msg)
    {
        return false;
    }

    public virtual void OnBackPressed()
    {
        // By default, back pops a layer through GameMain.
        PopLayer();
    }

    public virtual void OnAppPause()
    {
    }

    public virtual void OnAppResume(float pauseDuration)
    {
    }

    public virtual bool OnBannerChange(int bannerHeight)
    {
        return false;
    }

    /// <summary>
    /// An opaque layer hides the layers under it; a translucent one (a dialog) leaves them shown.
    /// </summary>
    public virtual bool IsOpaque()
    {
        // A layer is therefore opaque unless a subclass marks it as a dialog.
        return !IsDialog();
    }

    public virtual bool IsDialog()
    {
        return false;
    }

    public bool IsVisible()
    {
        return gameObject.activeInHierarchy;
    }

    public bool CanClick()
    {
        // Without an owner, the layer never accepts clicks.
        return m_GameMain != null && m_GameMain.CanClick(this);
    }

    public LayerMain PushLayer(string layer)
    {
        return m_GameMain.PushLayer(layer);
    }

    public LayerMain PopLayer()
    {
        return m_GameMain.PopLayer();
    }

    public LayerMain PopToLayer(string layer)
    {
        return m_GameMain.PopToLayer(layer);
    }
}

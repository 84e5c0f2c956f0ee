using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gift entrance of a layer: shows the promotional gift's entrance while the gift can be shown,
/// opens its dialog the first time it is due, and tells the layer when that dialog closed or was not needed.
/// </summary>
public class GiftEntranceController : MonoBehaviour
{
    /// <summary>
    /// Both lists are one-shot: Notify empties both whichever outcome fires, so a listener hears
    /// one outcome and must be added again for the next round.
    /// </summary>
    private readonly List<Action> mDialogCloseListeners = new List<Action>();
    private readonly List<Action> mNotNeedShowListeners = new List<Action>();
    private GameObject mEntrance;

    void Awake()
    {
        PromotionalGift.AddPromotionalGiftListener(OnPromotionalGiftUpdate);
    }

    void OnDestroy()
    {
        PromotionalGift.RemovePromotionalGiftListener(OnPromotionalGiftUpdate);
        // Drops the close handler too, in case this object goes while the dialog is open; removing
        // a handler that was never added does nothing.
        GiftUtil.getInstance().onPromotionalGiftDialogClose -= OnPromotionalGiftDialogClose;
    }

    // The gift got ready, or its time runs or is up: show or hide the entrance.
    private void OnPromotionalGiftUpdate(int timeState)
    {
        // timeState is not used: the entrance always just follows PromotionalGift.CanShow().
        ShowEntrance();
    }

    public void OnShow()
    {
        ShowEntrance();
        // The layer adds its listeners after OnShow: decide in the next frame.
        Invoke("CheckPromotionalGiftDialog", 0f);
    }

    private void ShowEntrance()
    {
        if (PromotionalGift.CanShow())
        {
            if (mEntrance == null)
            {
                GameObject prefab = PromotionalGift.getInstance().LoadPromotionalGiftEntrancePrefab();
                if (prefab != null)
                {
                    // Built once under this object, then only shown or hidden.
                    mEntrance = Instantiate(prefab, transform);
                    LayerMain layer = GetComponentInParentLayer();
                    if (layer != null)
                    {
                        // Clicks go to the nearest LayerMain's OnClick; with no LayerMain above,
                        // the entrance gets no click handler.
                        SceneUtil.AttachNguiButton(mEntrance, layer.OnClick);
                    }
                }
            }
            else
            {
                mEntrance.SetActive(true);
            }
        }
        else if (mEntrance != null)
        {
            mEntrance.SetActive(false);
        }
    }

    private LayerMain GetComponentInParentLayer()
    {
        // The search starts at this object itself, then walks up the parents.
        for (Transform t = transform; t != null; t = t.parent)
        {
            LayerMain layer = t.GetComponent<LayerMain>();
            if (layer != null)
            {
                return layer;
            }
        }
        return null;
    }

    private void CheckPromotionalGiftDialog()
    {
        if (PromotionalGift.IsReady() && PromotionalGift.getInstance().ActiveShowPromotionalGiftDialogFirstOpen())
        {
            // The dialog is due, so the close listeners wait for its close; the not-needed
            // listeners are not called and are cleared along with them then.
            GiftUtil.getInstance().onPromotionalGiftDialogClose += OnPromotionalGiftDialogClose;
            return;
        }
        Notify(mNotNeedShowListeners);
    }

    private void OnPromotionalGiftDialogClose()
    {
        // Unsubscribes first, so a later close of the dialog does not notify again.
        GiftUtil.getInstance().onPromotionalGiftDialogClose -= OnPromotionalGiftDialogClose;
        Notify(mDialogCloseListeners);
    }

    private void Notify(List<Action> listeners)
    {
        // Copied and cleared before calling, so a listener that adds itself again during its call
        // is kept for the next round instead of being run now or wiped.
        Action[] calls = listeners.ToArray();
        mDialogCloseListeners.Clear();
        mNotNeedShowListeners.Clear();
        foreach (Action call in calls)
        {
            call();
        }
    }

    public void AddPromotionalDialogCloseListener(Action listener)
    {
        mDialogCloseListeners.Add(listener);
    }

    public void AddOnNotNeedShowPromotionalGiftDialogListener(Action listener)
    {
        mNotNeedShowListeners.Add(listener);
    }

    /// <summary>
    /// The gift was bought: its entrance goes.
    /// </summary>
    public void HidePromotionalGiftDialog()
    {
        if (mEntrance != null)
        {
            mEntrance.SetActive(false);
        }
    }

    /// <summary>
    /// A growth gift was bought: its dialog, if open, goes.
    /// </summary>
    public void HideGrowthGiftDialog()
    {
        // Needs a "/Canvas" object carrying GameMain.
        GameMain gameMain = GameObject.Find("/Canvas").GetComponent<GameMain>();
        if (gameMain.IsCurrentLayer("GrowthGiftDialog"))
        {
            gameMain.PopLayer();
        }
    }
}

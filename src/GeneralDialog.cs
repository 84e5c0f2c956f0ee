/*
 * Opens a named dialog layer on GameMain, reusing the attached instance when there is one and
 * otherwise loading its prefab.
 */
using UnityEngine;

/// <summary>
/// A dialog loaded from UIRes/Dialog/&lt;name&gt;; one that is already attached is shown again.
/// </summary>
public class GeneralDialog : Dialog
{
    public static GeneralDialog ShowGeneralDialog(string name, GameMain gameMain)
    {
        return ShowGeneralDialog(name, gameMain, null);
    }

    public static GeneralDialog ShowGeneralDialog(string name, GameMain gameMain, OnDialogClickDelegate listener)
    {
        GeneralDialog dialog;
        // On reuse, the owner and listener are reset on every call, so a null listener clears the
        // earlier one; PushLayer then shows the dialog again.
        if (gameMain.IsLayerAttached(name))
        {
            dialog = gameMain.GetLayer(name) as GeneralDialog;
            dialog.m_GameMain = gameMain;
            dialog.listener = listener;
            gameMain.PushLayer(name);
        }
        else
        {
            // A missing prefab is only logged as a warning by LoadPrefab, and its null is passed
            // on to AddLayer.
            GameObject prefab = ResourceManager.LoadPrefab("UIRes/Dialog/" + name, true);
            dialog = gameMain.AddLayer(prefab) as GeneralDialog;
            dialog.m_GameMain = gameMain;
            dialog.listener = listener;
        }
        return dialog;
    }
}

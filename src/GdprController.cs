using UnityEngine;

/// <summary>
/// Privacy consent: the dialog that lets the player withdraw the consent given; the choice is stored and told to the host.
/// </summary>
public class GdprController
{
    public const int MSG_GDPR_AUTHORIZE = 4010;

    private static GdprController sInstance;

    public static GdprController Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new GdprController();
            }
            return sInstance;
        }
    }

    /// <summary>
    /// Only the positive button changes anything: it stores the withdrawal, sets
    /// SettingsMain.closePermission and tells the host; the negative and close buttons just
    /// dismiss.
    /// </summary>
    public void ShowGdprCancelAuthorizeDialog(GameMain gameMain)
    {
        GeneralDialog.ShowGeneralDialog("GdprCancelAuthorizeDialog", gameMain, delegate (Dialog dialog, GameObject go)
        {
            switch (go.name)
            {
                case "btn_positive":
                    GameData.GetInstance().SetBool(KeyDef.GD_PERMISSION_CLOSE, true);
                    SettingsMain.closePermission = true;
                    // Sent with both arguments zero; MSG_GDPR_AUTHORIZE is the only signal the
                    // host gets of the withdrawal.
                    AppUtils.SendHostMessage(MSG_GDPR_AUTHORIZE, 0, 0);
                    dialog.Dismiss();
                    break;
                case "btn_negative":
                case "btn_close":
                    dialog.Dismiss();
                    break;
            }
        });
    }
}

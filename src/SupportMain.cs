/*
 * Redeem-code dialog that checks the typed code, shows a request dialog and sends the code to the
 * host as message 4112. The reply comes back as a serialized message string to
 * OnRedeemCodeChecked, which accepts only what 4113. On success it parses extra as type/value,
 * adds coins to the static sAddCoin and dismisses dialogs; on failure it maps the result code to a
 * message for the user. CheckRedeem then shows a coin dialog when sAddCoin is positive and hands
 * the amount to the callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class SupportMain : Dialog
{
    private const string RESULT_INVALID = "INVALID_CODE";
    private const string RESULT_EXPIRED = "EXPIRED";
    private const string RESULT_NO_REMAIN = "NO_REMAIN";
    private const string RESULT_REACH_LIMIT = "LIMIT_REACH";

    private const string MSG_WRONG_CODE = "Code is wrong, please try again.";
    private const string MSG_CODE_EXPIRED = "Code is expired.";
    private const string MSG_CODE_USED = "Code has been used.";
    private const string MSG_NO_CONNECTION = "Connection fail, please try again later.";
    public InputField m_InputCode;
    public Text m_MsgText;

    private Dialog mRequestDialog;
    private string mCode;
    public const string REDEEM_TYPE_COIN = "coin";

    private static readonly char[] REDEEM_INFO_SEPARATOR = new char[] { '/' };
    /// <summary>
    /// Pending coins; static, so they outlive this dialog until CheckRedeem uses them up.
    /// </summary>
    public static int sAddCoin { get; set; }

    void Start()
    {
        m_MsgText.text = string.Empty;
    }

    public override void OnClick(GameObject go)
    {
        if (!CanClick())
        {
            return;
        }
        switch (go.name)
        {
            case "ok":
                Support();
                break;
            case "close":
                Dismiss();
                break;
        }
    }

    private void Support()
    {
        mCode = m_InputCode.text;
        // Empty codes and codes longer than 30 characters are rejected locally, without a request.
        if (string.IsNullOrEmpty(mCode) || mCode.Length > 30)
        {
            m_MsgText.text = MSG_WRONG_CODE;
            return;
        }
        
        mRequestDialog = GeneralDialog.ShowGeneralDialog("RequestDialog", m_GameMain);

        // Send Check Code request to host.
        AppUtils.SendHostMessage(4112, 0, 0, mCode);
    }

    private void OnRedeemCodeChecked(string msgString)
    {
        Message msgResult = Message.Obtain(msgString);
        if (msgResult.what != 4113)
        {
            return;
        }

        // A nonzero arg1 means the code was accepted.
        bool success = msgResult.arg1 != 0;
        if (success)
        {
            // Example: extra coin/100 gives type coin and value 100; coin alone, or an unparsable
            // value, gives 0; empty parts from // are dropped.
            string[] info = msgResult.extra.Split(REDEEM_INFO_SEPARATOR, System.StringSplitOptions.RemoveEmptyEntries);
            if (info.Length > 0)
            {
                string type = info[0];
                int value = 0;
                if (info.Length > 1)
                {
                    int.TryParse(info[1], out value);
                }
                GrantRedeem(type, value);
            }
            m_MsgText.text = string.Empty;
        } else
        {
            m_MsgText.text = GetErrorMessage(msgResult.extra);
            if (mRequestDialog != null)
            {
                Debug.Log("mRequestDialog.Dismiss();");
                mRequestDialog.Dismiss();
                mRequestDialog = null;
            }
        }
    }

    private string GetErrorMessage(string result)
    {
        switch (result)
        {
            case RESULT_INVALID:
                return MSG_WRONG_CODE;
            case RESULT_EXPIRED:
                return MSG_CODE_EXPIRED;
            case RESULT_NO_REMAIN:
            // Both results are shown to the user as a code that is already used.
            case RESULT_REACH_LIMIT:
                return MSG_CODE_USED;
            default:
                // Any other result, including null, shows the connection message.
                return MSG_NO_CONNECTION;
        }
    }

    private void GrantRedeem(string type, int value)
    {
        Debug.Log("GrantRedeem: type=" + type + " value=" + value);
        switch (type)
        {
            case REDEEM_TYPE_COIN:
                // Only the coin type changes state; other types are logged and still uploaded.
                sAddCoin += value;
                break;
        }
        AppUtils.Upload101("word_compensation", "", "", mCode, true);
        m_GameMain.DismissDialogs();
    }

    public static void CheckRedeem(GameMain gameMain, OnRedeem onRedeem)
    {
        // At zero or below nothing is shown and the callback is not called.
        if (sAddCoin > 0)
        {
            // Copied first because the click handler resets sAddCoin before calling onRedeem.
            int coin = sAddCoin;
            GeneralDialog.ShowGeneralDialog("RedeemCoinDialog", gameMain, delegate (Dialog dialog2, GameObject go)
            {
                // Any click on the dialog clears the pending coins and grants them.
                sAddCoin = 0;
                dialog2.Dismiss();
                onRedeem(REDEEM_TYPE_COIN, coin);
            });
        }
    }
}

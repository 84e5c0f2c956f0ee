/*
 * Dialog that lists bonus words in a fixed set of child text slots. OnShow hides every slot; a
 * DIALOG_EXTRA_WORDS message then fills the first slots with the words in upper case and hides the
 * rest, so words beyond the slot count are not shown. The "close" button pops the dialog's layer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExtraWordsMain : Dialog
{
    public Transform m_Words;

    public override void OnClick(GameObject go)
    {
        if (!CanClick()) return;

        switch (go.name)
        {
        case "close":
            m_GameMain.PopLayer();
            break;
        }
    }

    public override void OnShow()
    {
        for (int i = 0; i < m_Words.childCount; i++)
        {
            Transform tf = m_Words.GetChild(i);
            tf.gameObject.SetActive(false);
        }
    }

    public override bool HandleMessage(Message msg)
    {
        switch (msg.what)
        {
        case MsgName.DIALOG_EXTRA_WORDS:
            List<string> extraWords = (List<string>)msg.obj;
            // Runs over the longer of the word list and the slot list so every slot is either
            // filled or hidden.
            for (int i = 0; i < extraWords.Count || i < m_Words.childCount; i++)
            {
                if (i < extraWords.Count && i < m_Words.childCount)
                {
                    Transform tf = m_Words.GetChild(i);
                    tf.gameObject.SetActive(true);
                    SceneUtil.SetText(tf.gameObject, extraWords[i].ToUpper());
                }
                else if (i < m_Words.childCount)
                {
                    Transform tf = m_Words.GetChild(i);
                    tf.gameObject.SetActive(false);
                }
            }
            break;

        default:
            return false;
        }

        return true;
    }
}

/*
 * Shows one of five praise words on a label and hides it again after 1.5 seconds, using a
 * TweenAnimation's end callback as the timer.
 */
using UnityEngine;

/// <summary>
/// Shows a praise word for a moment: its type says why (see CrosswordMain.REWARD_WORD_TYPE_...).
/// </summary>
public class MotivateWordUtil
{
    private static readonly string[] WORDS = { "AMAZING", "EXCELLENT", "SPECIAL", "GREAT", "UNBELIEVABLE" };
    private const float SHOW_TIME = 1.5f;

    public static void ShowMotivateWord(int type, GameObject layer, GameObject wordBg, GameObject word)
    {
        // An unknown type or a missing label shows nothing; type 0 picks the first word and type 4
        // the last.
        if (type < 0 || type >= WORDS.Length || word == null)
        {
            return;
        }
        if (wordBg != null)
        {
            wordBg.SetActive(true);
        }
        word.SetActive(true);
        SceneUtil.SetText(word, WORDS[type]);

        TweenAnimation hide = new TweenAnimation();
        hide.duration = SHOW_TIME;
        // The background is optional, so it is checked again when hiding.
        hide.endListener = delegate (UIAnimation anim)
        {
            word.SetActive(false);
            if (wordBg != null)
            {
                wordBg.SetActive(false);
            }
        };
        hide.Start(word);
    }
}

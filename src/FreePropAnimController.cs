/*
 * Runs a timed two-stage reveal on one item: half a second after PlayTurnToFreeAnim the
 * turn-to-free object shows and clip word1 plays, and two seconds later the bling object shows
 * with clip word. Dismiss clears m_IsFree, so callbacks still pending from Invoke return early,
 * and restores the item's normal look.
 */
using UnityEngine;
using System;

public class FreePropAnimController : MonoBehaviour
{
    public Animator m_Animator;

    public GameObject m_FreeBling;

    public GameObject m_TurnToFree;

    public GameObject m_TextBg;

    public GameObject m_ItemTp;

    public Action onDismiss { get; set; }

    public bool m_IsFree = false;

    public void PlayTurnToFreeAnim()
    {
        UnityEngine.Debug.Log("PlayTurnToFreeAnim");
        m_IsFree = true;

        // Invoke finds the method by name, so renaming DoPlayTurnToFreeAnim or PlayFreeBlingAnim
        // stops the sequence.
        Invoke("DoPlayTurnToFreeAnim", 0.5f);
    }

    private void DoPlayTurnToFreeAnim()
    {
        if(!m_IsFree)
        {
            return;
        }

        m_ItemTp.SetActive(false);
        m_FreeBling.SetActive(false);
        m_TurnToFree.SetActive(true);
        m_TextBg.SetActive(true);

        m_Animator.Play("word1");

        Invoke("PlayFreeBlingAnim", 2f);
    }

    private void PlayFreeBlingAnim()
    {
        if (!m_IsFree)
        {
            return;
        }
        UnityEngine.Debug.Log("PlayFreeBlingAnim");

        m_ItemTp.SetActive(false);
        m_FreeBling.SetActive(true);
        m_TurnToFree.SetActive(false);
        m_TextBg.SetActive(true);

        m_Animator.Play("word");
    }

    public void Dismiss()
    {
        m_IsFree = false;

        m_ItemTp.SetActive(true);
        m_FreeBling.SetActive(false);
        m_TurnToFree.SetActive(false);
        m_TextBg.SetActive(false);

        if (onDismiss != null)
        {
            onDismiss();
            onDismiss = null;
        }
    }
}

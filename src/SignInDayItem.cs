/*
 * Shows one day of the sign-in row: a completion mark for taken days and a background chosen for
 * today, special days or normal days.
 */
using UnityEngine;
using UnityEngine.UI;

public class SignInDayItem : MonoBehaviour
{
    public const int SIGN_IN_STATE_TAKEN = 0;

    public const int SIGN_IN_STATE_TODAY = 1;

    public const int SIGN_IN_STATE_UNTAKEN = 2;

    public Image m_Bg;

    public GameObject m_Complete;

    public Sprite m_SpriteNormal;

    public Sprite m_SpriteToday;

    public Sprite m_SpriteSpecial;

	void Start ()
    {
	    
	}
	
	void Update ()
    {
	
	}

    public void SetDayItemState(int state)
    {
        m_Complete.SetActive(state == SIGN_IN_STATE_TAKEN);

        ChangeBgSprite(state == SIGN_IN_STATE_TODAY);
    }

    private void ChangeBgSprite(bool today)
    {
        bool special = false;
        // The tag data is the zero-based day; days 2 and 6 are the chest days in SignInDialog, and
        // the today sprite takes precedence over the special one.
        int dayIndex = SceneUtil.GetTagData(gameObject);

        special |= dayIndex == 2;
        special |= dayIndex == 6;

        if (today)
        {
            m_Bg.sprite = m_SpriteToday;
        }
        else
        {
            m_Bg.sprite = special ? m_SpriteSpecial : m_SpriteNormal;
        }
    }
}

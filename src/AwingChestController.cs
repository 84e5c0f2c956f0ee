/*
 * Pauses and resumes a chest animation together with its particle effect, and destroys the chest
 * object once told its animation has finished. Both toggles act only when layer 0 has a current
 * clip, and the speed check keeps each toggle from repeating.
 */
using UnityEngine;

public class AwingChestController : MonoBehaviour {
	public GameMain m_GameMain;
	public CrosswordMain m_CrosswordMain;
	public Animator m_Animator;
	public ParticleSystem m_ParticleSystem;

	void Update () {
		
	}

    public void playAnim () {
        if (null != m_Animator)
        {
            AnimatorClipInfo[] clipInfo = m_Animator.GetCurrentAnimatorClipInfo (0);
            foreach (var t in clipInfo)
            {
                if (m_Animator.speed <= 0)
                {

                    m_Animator.speed = 1;
                    m_ParticleSystem.Play();
                }
            }
        }
    }

    public void stopAnim () {
        if (null != m_Animator)
        {
            AnimatorClipInfo[] clipInfo = m_Animator.GetCurrentAnimatorClipInfo (0);
            foreach (var t in clipInfo)
            {
                if (m_Animator.speed > 0)
                {

                    m_Animator.speed = 0;
                    m_ParticleSystem.Pause();
                }
            }
        }
    }

    /// <summary>
    /// Destroys the whole GameObject, so neither toggle can run on this chest afterwards.
    /// </summary>
    public void OnAnimFinish () {
        Destroy(gameObject);
    }
}

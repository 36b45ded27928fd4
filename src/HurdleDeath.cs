/*
 * Ends the run when the player enters this trigger: it records the owning Hurdle's name as the
 * obstacle and calls TriggerStop on the LevelController.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class HurdleDeath : MonoBehaviour
{
    private Hurdle m_Hurdle;


	// Use this for initialization
	void Start ()
    {
        // Searches this object and its parents first, then its children; if no Hurdle is found,
        // the obstacle name is left as it was.
        m_Hurdle = transform.GetComponentInParent<Hurdle>();
        if (m_Hurdle == null)
            m_Hurdle = transform.GetComponentInChildren<Hurdle>();
	}

    void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            LevelController l_Control = FindObjectOfType<LevelController>();
            if(l_Control != null)
            {
                if(m_Hurdle != null)
                    l_Control.m_Obstacle = m_Hurdle.m_Name;
                
                l_Control.TriggerStop();
            }
        }
    }
}

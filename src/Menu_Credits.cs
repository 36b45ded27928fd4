/*
 * Swaps the main menu with a credits or controls panel, and quits the application; each toggle
 * keeps its own flag, so the two panels are tracked separately.
 */
using UnityEngine;

public class Menu_Credits : MonoBehaviour {
	public GameObject m_MainUI;
	public GameObject m_CreditsUI;
	public GameObject m_ControlsUI;

	private bool m_InCredits = false;
	private bool m_InControls = false;

	public void ToggleCredits() {
		if (m_InCredits) {
			m_MainUI.SetActive (true);
			m_CreditsUI.SetActive (false);
		} else {
			m_MainUI.SetActive (false);
			m_CreditsUI.SetActive (true);
		}

		// Flipped after the swap, so the next call reverses it.
		m_InCredits = !m_InCredits;
	}
	public void ToggleControls() {
		if (m_InControls) {
			m_MainUI.SetActive(true);
			m_ControlsUI.SetActive(false);
		} else {
			m_MainUI.SetActive(false);
			m_ControlsUI.SetActive(true);
		}
		
		m_InControls = !m_InControls;
	}
	public void Quit() {
		Application.Quit();
	}
}

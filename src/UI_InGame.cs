/*
 * Handles pausing through the time scale, scene changes and restarts, and separate mute toggles
 * for music and all other audio sources.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_InGame : MonoBehaviour {
	public GameObject m_GameUI;
	public GameObject m_PauseUI;
	public AudioSource m_Music;

	private string m_GameScene = string.Empty;

	private bool m_IsPaused = false;
	private bool m_MuteSFX = false;

	void Start() {
		// Stored at start so RestartGame reloads whichever scene this UI was in.
		m_GameScene = SceneManager.GetActiveScene().name;
	}

	void Update() {
		if (Input.GetKeyDown (KeyCode.LeftCurlyBracket)) {
			if (m_IsPaused) {
				ClosePause();
			} else {
				OpenPause();
			}
		}
	}

	public void OpenPause() {
		// A time scale of zero freezes time-scaled updates while paused.
		Time.timeScale = 0;

		m_IsPaused = true;

		m_GameUI.SetActive (false);
		m_PauseUI.SetActive (true);
	}
	public void ClosePause() {
		Time.timeScale = 1;
		
		m_IsPaused = false;
		
		m_GameUI.SetActive (true);
		m_PauseUI.SetActive (false);
	}

	public void ChangeToScene(string a_SceneName) {
		// The time scale persists across scene loads, so it is reset to avoid starting the new
		// scene frozen.
		Time.timeScale = 1;
		SceneManager.LoadScene (a_SceneName);
	}
	public void RetryGame() {
		RestartGame ();
	}
	
	private void RestartGame() {
		Time.timeScale = 1;
		SceneManager.LoadScene(m_GameScene);
	}

	public void ToggleMuteSFX() {
		m_MuteSFX = !m_MuteSFX;
		// Only sources existing at call time are affected; the music source is skipped.
		foreach (AudioSource t_Source in FindObjectsOfType<AudioSource>()) {
			if (t_Source != m_Music) {
				t_Source.mute = m_MuteSFX;
			}
		}
	}
	public void ToggleMuteMusic() {
		m_Music.mute = !m_Music.mute;
	}
}

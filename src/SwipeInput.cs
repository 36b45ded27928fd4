using UnityEngine;

public class SwipeInput : MonoBehaviour {

	float? m_fStartPos = null; //Making the type Nullable allows us to assign null to this variable
	public float m_DistanceRequired = 0.2f;

	bool m_bSwipe = false;
	LevelController m_lController;

	void Start () {
		m_lController = FindObjectOfType<LevelController>();
	}

	void Update () {
		float t_Height = Input.mousePosition.y / Screen.height;
		if (Input.GetMouseButtonDown(0)) {
			m_fStartPos = t_Height;
			m_bSwipe = false;
		}
		// One swipe a touch: a rise jumps, a fall slides.
		if (Input.GetMouseButton(0) && m_fStartPos != null && !m_bSwipe) {
			if (t_Height - m_fStartPos > m_DistanceRequired) {
				m_lController.DoJump();
				m_bSwipe = true;
			} else if (m_fStartPos - t_Height > m_DistanceRequired) {
				m_lController.DoSlide();
				m_bSwipe = true;
			}
		}
		if (Input.GetMouseButtonUp(0)) {
			m_fStartPos = null;
		}
	}
}

using UnityEngine;

public class SwipeInput : MonoBehaviour {

	float? m_fStartPos = null; //Making the type Nullable allows us to assign null to this variable
	public float m_DistanceRequired = 0.2f;

	bool m_bSwipe = false;
	LevelController m_lController;
}

/*
 * Drives a speed-lines effect from the level's SpeedTime: above m_MinimumPoint it emits bursts at
 * an interval, stretches particles as speed grows, and turns its audio on only in that range.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class SpeedParticleController : MonoBehaviour {
	
	[Range(0, 1)]
	public float m_MinimumPoint = 0.8f;
	public int m_EmissionAmount = 1;

	public float m_EmissionDelayMin = 1f;
	public float m_EmissionDelayMax = 0.1f;
	public float m_LengthScaleMin = 2f;
	public float m_LengthScaleMax = 4f;

	public LevelController m_LevelController;

	private float m_EmissionTimer;

	private ParticleSystem m_ParticleSystem;
	private ParticleSystem.EmissionModule m_EmissionModule;
	private ParticleSystemRenderer m_ParticleSystemRenderer;

	public float m_Time;
	public float m_EmissionTime;

	private AudioSource m_Audio;

	// Use this for initialization
	void Start () {
		m_ParticleSystem = GetComponent<ParticleSystem>();
		m_EmissionModule = m_ParticleSystem.emission;
		m_EmissionModule.enabled = false;
		m_ParticleSystemRenderer = m_ParticleSystem.GetComponent<ParticleSystemRenderer>();

		if (m_LevelController == null) {
			// Without a level controller to read from, the component removes itself.
			Destroy (this);
		}

		m_Audio = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
		// Maps SpeedTime from m_MinimumPoint..1 onto 0..1; with 0.8, a SpeedTime of 0.9 gives 0.5,
		// so the delay is 0.55 seconds and the length scale 3.
		m_Time = Mathf.InverseLerp (m_MinimumPoint, 1, m_LevelController.SpeedTime);
		m_EmissionTime = Mathf.Lerp (m_EmissionDelayMin, m_EmissionDelayMax, m_Time);
		m_ParticleSystemRenderer.lengthScale = Mathf.Lerp (m_LengthScaleMin, m_LengthScaleMax, m_Time);

		if (m_Audio != null) {
			m_Audio.volume = 0;
		}
	
		if (m_LevelController.SpeedTime > m_MinimumPoint) {
			m_EmissionTimer += Time.deltaTime;
			
			if (m_Audio != null) {
				m_Audio.volume = 1;
			}

			if (m_EmissionTimer > m_EmissionTime) {
				// Subtracting rather than zeroing carries leftover time into the next interval.
				m_EmissionTimer -= m_EmissionTime;
				m_ParticleSystem.Emit(m_EmissionAmount);
			}
		}
	}
}

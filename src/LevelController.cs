/*
 * Runs an endless side-scrolling sprint in which the player stays at the origin and the world
 * scrolls toward negative x. Key presses and the public UI methods only raise one-shot flags.
 * Update feeds those flags through an eAction state machine, turns the timing of alternating steps
 * into a target speed, and eases the current speed toward it. MoveItems then shifts sections,
 * hurdles and the high-score flag left by that speed, spawning ahead and destroying behind. Start
 * must measure every biome piece before CreateSection can place any, and TriggerStop ends the run
 * by swapping in a ragdoll and starting HandleOnlineStuff.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class LevelController : MonoBehaviour
{
    [Header("UI")]
    public GameObject m_GameOver = null;
    public Text m_GameOverScore = null;
    public Text m_GlobalRank = null;
    [Space]
    public GameObject m_LeftFootUI = null;
    public GameObject m_LeftFootUIInactive = null;
    [Space]
    public GameObject m_RightFootUI = null;
    public GameObject m_RightFootUIInactive = null;
    [Space]
    public GameObject m_JumpUI = null;
    public GameObject m_JumpUIInactive = null;
    [Space]
    public GameObject m_SlideUI = null;
    public GameObject m_SlideUIInactive = null;

    [Header("Camera")]
    public GameObject m_Camera = null;
    public GameObject m_MinTarget = null;
    public GameObject m_MaxTarget = null;
    public float m_MoveSpeed = 2.0f;

    [Header("High Score")]
    public GameObject m_HighScoreFlag = null;
    public GameObject m_HighScorePassParticle = null;
    public float m_HighScoreParticleHeight = 2.0f;
    [ShowOnly] public float m_HighScore = 0.0f;
    private GameObject m_Flagpole = null;
    private bool m_HighScoreTriggered = false;

    [ShowOnly] public int m_CurrentBiome = 0;
    [ShowOnly] public float m_AmountRemaining = 0;
    [ShowOnly] public bool m_SpawnedStart = false;
    [ShowOnly] public bool m_SpawnedEnd = false;

    /// <summary>
    /// Index 0 is the opening biome. Later switches draw from Random.Range(1, Count), so biome 0
    /// supplies only the first stretch of the run.
    /// </summary>
    public List<cBiome> m_Biomes = null;
    private GameObject m_SectionContainer = null;
    /// <summary>
    /// Kept in left-to-right order: index 0 is the oldest section and the only one checked for
    /// removal, and the last entry's right edge decides where the next section goes.
    /// </summary>
    private List<cSection> m_Sections = null;

    /// <summary>
    /// Sections keep spawning until the newest one's right edge is at least this far ahead of x 0.
    /// Hurdles spawn once their distance comes within this value plus 10 of the distance travelled.
    /// </summary>
    [Range(0, 150)] [Header("Sections")] public float m_LeadingDistance = 10.0f;

    /// <summary>
    /// A section is destroyed once its right edge is more than this far behind x 0. A hurdle is
    /// destroyed once its position plus 10 passes this mark.
    /// </summary>
    [Range(0, 50)] public float m_TrailingDistance = 10.0f;

    [Header("Hurdles")] public float m_ScorePerHurdle = 1000.0f;
    public float m_FirstHurdle = 20.0f;
    /// <summary>
    /// Difficulty is m_DistanceTraveled divided by this value. Mathf.Lerp clamps it, so the gap
    /// ranges stop shrinking past this distance.
    /// </summary>
    public float m_DistanceToFullHard = 3000.0f;

    /// <summary>
    /// At distance 0 the random extra gap lies between m_MaxMinGap and m_MaxMaxGap (10 to 60 by
    /// default). At full difficulty it lies between m_MinMinGap and m_MinMaxGap (1 to 6).
    /// </summary>
    public float m_MinMinGap = 1.0f;
    public float m_MinMaxGap = 6.0f;
    public float m_MaxMinGap = 10.0f;
    public float m_MaxMaxGap = 60.0f;

    private GameObject m_HurdleContainer = null;
    private List<Hurdle> m_Hurdles = null;
    /// <summary>
    /// Distance along the run, on the same scale as m_DistanceTraveled, at which the next hurdle
    /// will be placed.
    /// </summary>
    [ShowOnly] public float m_NextDistance = 0.0f;

    [ShowOnly] [Space] public float m_Stamina = 0.0f;
    [Header("Stamina")]
    public float m_StaminaLimit = 200.0f;
    public float m_StaminaDecayRate = 3.0f;

    [Header("Player")]
    public GameObject m_Player = null;
    public GameObject m_Ragdoll = null;

    [Space]
    public float m_MinSpeed = 5.0f;
    public float m_MaxSpeed = 20.0f;

    /// <summary>
    /// Both values are seconds between steps. An interval of m_MinTapSpeed (the slower one, 0.5)
    /// maps to m_MinSpeed, and m_MaxTapSpeed (0.05) maps to m_MaxSpeed.
    /// </summary>
    public float m_MinTapSpeed = 0.5f;
    public float m_MaxTapSpeed = 0.05f;

    public float m_SecondIncrease = 0.05f;
    public float m_Acceleration = 5.0f;
    public float m_Deceleration = 5.0f;

    public Text m_Score = null;

    private float m_TapDelta = 0.0f;
    /// <summary>
    /// The last accepted step interval for the left foot [0] and the right foot [1]. The target
    /// speed comes from their average.
    /// </summary>
    private float[] m_TapDeltas = new float[2];
    [ShowOnly] public float m_HaltSlideTimer = 0.0f;
    [Space]
    public float m_HaltSlideDelay = 0.3f;
    public float m_HaltSlideDeceleration = 10.0f;

    [ShowOnly] public float m_PowerSlideTimer = 0.0f;
    [Space]
    public float m_PowerSlideTime = 3.0f;
    private float m_JumpTimer = 0.0f;
    [Space]
    public float m_JumpTime = 3.0f;
    public float m_JumpHeight = 1.5f;
    /// <summary>
    /// The curve starts at 0, peaks at 1 near t 0.4 and returns to 0 at t 1. It is sampled with the
    /// jump's elapsed fraction and scaled by m_JumpHeight.
    /// </summary>
    public AnimationCurve m_JumpCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 2.498113f, 2.498113f),
        new Keyframe(0.4003021f, 1.0f, 0.02070756f, -7.515864e-07f), new Keyframe(1.0f, 0.0f, -1.667506f, -1.667506f));
    /// <summary>
    /// Used as the exclusive upper bound of Random.Range, so JumpType takes values from 0 to
    /// m_JumpAnimCount - 1.
    /// </summary>
    public int m_JumpAnimCount = 12;

    [Space]
	public Animator m_Animator = null;
    [ShowOnly] [Space] public eAction m_Action = eAction.Stopped;
    [ShowOnly] public float m_HurdleScore = 0.0f;
	[ShowOnly] public float m_CurrentSpeed = 0.0f;
    [ShowOnly] public float m_TargetSpeed = 0.0f;
	[ShowOnly] public bool m_LeftFootForward = false;

    [ShowOnly] public bool m_InOverflame = false;
    [ShowOnly] public float m_RecoverTimer = 0.0f;
    [ShowOnly] public float m_JumpedDist = 0.0f;

    [Header("Stats")]
    [ShowOnly] public float m_DistanceTraveled = 0.0f;
    [ShowOnly] public int m_HurdlesJumped = 0;
	[ShowOnly] public float m_TimeSpent = 0.0f;
	[ShowOnly] public int m_Slides = 0;
	[ShowOnly] public int m_Jumps = 0;

    [Header("Sounds")]
    public List<AudioClip> m_Jump = null;

    /// <summary>
    /// One-shot input flags, set by keys or the UI methods. Only the current state's block acts on
    /// them, and Update clears all four at the end of every frame.
    /// </summary>
    private bool m_LeftFoot = false;
    private bool m_RightFoot = false;
    private bool m_DoJump = false;
    private bool m_DoSlide = false;
    /// <summary>
    /// Set after a jump or slide ends. The next step is then accepted from either foot, whichever
    /// foot is forward.
    /// </summary>
    private bool m_IgnoreNextStep = false;
    private AudioSource m_AudioSource = null;

    /// <summary>
    /// Multiplies Score by 1.25. The live m_Score text does not include it.
    /// </summary>
    internal bool m_ScoreBonus = false;

    [HideInInspector]
    public string m_Obstacle = string.Empty;

    private string m_ModDate = string.Empty;

    #region Hashing

    /// <summary>
    /// Returns the Base64 form of an HMAC-SHA256 digest of the message under a fixed ASCII key,
    /// which is 44 characters for the 32-byte hash. ASCIIEncoding turns any non-ASCII character
    /// into '?' before hashing.
    /// </summary>
    private string RunHash(string message)
    {
        ASCIIEncoding encoding = new ASCIIEncoding();
        byte[] keyByte = encoding.GetBytes("HMAC_KEY_PLACEHOLDER");
        byte[] messageBytes = encoding.GetBytes(message);
        using (var hmacsha256 = new HMACSHA256(keyByte))
        {
            byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
            return System.Convert.ToBase64String(hashmessage);
        }
    }

    #endregion

    #region Standard Functions

    // Use this for initialization
    private void Start()
    {
        // MoveItems and CreateSection index these lists and containers, so they are built here
        // before Unity's first Update call.
        m_Sections = new List<cSection>();
        m_Hurdles = new List<Hurdle>();
        m_SectionContainer = new GameObject("Chunk Container");
        m_HurdleContainer = new GameObject("Hurdle Container");
        m_AudioSource = GetComponent<AudioSource>();

        // The first hurdle is placed once the run reaches m_FirstHurdle units of distance.
        m_NextDistance = m_FirstHurdle;

        // In the Stopped state this shows both foot buttons as active, since either foot can start
        // the run.
        UpdateFeetButtons();
        if (m_JumpUIInactive != null) { m_JumpUIInactive.SetActive(false); }
        if (m_SlideUIInactive != null) { m_SlideUIInactive.SetActive(false); }

        if (m_HighScoreFlag != null)
        {
            // Setup high score flag
            m_HighScore = PlayerPrefs.GetFloat("highscore", 0);
            // The flag sits at x equal to the saved best distance. The world scrolls by exactly
            // the distance added each frame, so the flag reaches x 0 when m_DistanceTraveled
            // equals that best.
            m_Flagpole = Instantiate(m_HighScoreFlag);
            m_Flagpole.transform.position = Vector3.right * m_HighScore + Vector3.forward * 2.1f;
        }

        // Measure all chunks
        for (int i = 0; i < m_Biomes.Count; ++i)
        {
            cBiome t_Biome = m_Biomes[i];
			if(t_Biome.m_StartObject != null)
			{
                MeasureSection(t_Biome.m_StartObject, ref t_Biome.m_StartDistance);
			}
			if(t_Biome.m_EndObject != null)
			{
                MeasureSection(t_Biome.m_EndObject, ref t_Biome.m_EndDistance);
			}

            t_Biome.m_SegmentDistance = new List<cDistance>();
			for (int j = 0; j < t_Biome.m_Segments.Count; ++j)
			{
				cDistance t_Dist = null;
                MeasureSection(t_Biome.m_Segments[j], ref t_Dist);
                t_Biome.m_SegmentDistance.Add(t_Dist);
			}
        }

        // Needs at least one biome, and biome 0 must have a start object. That piece sits at the
        // origin with no trailing-edge offset.
        GameObject t_Start = Instantiate(m_Biomes[0].m_StartObject);
        t_Start.transform.parent = m_SectionContainer.transform;
        t_Start.transform.localPosition = Vector3.zero;
        m_Sections.Add(new cSection(t_Start, m_Biomes[0].m_StartDistance.m_TrailingEdge, m_Biomes[0].m_StartDistance.m_LeadingEdge));
        // Length of track, in world units, still to be generated for the current biome.
        // CreateSection subtracts each new piece's length from it.
        m_AmountRemaining = Random.Range(m_Biomes[0].m_MinimumSpan, m_Biomes[0].m_MaximumSpan);
        // Marks biome 0's start piece as placed, so CreateSection moves straight on to segments.
        m_SpawnedStart = true;

        // Fills the track ahead up to m_LeadingDistance, with safeCount stopping it after about
        // 100 extra sections. For example, with a start piece whose leading edge is 8 and a
        // segment spanning -5 to 5, the segment's origin lands at 13, covering 8 to 18.
        if (m_Sections[0].m_LeadingEdge < m_LeadingDistance)
        {
            CreateSection(new Vector3(m_Sections[0].m_LeadingEdge, 0.0f, 0.0f));
            int safeCount = 0;
            while (m_Sections[m_Sections.Count - 1].m_Object.transform.position.x + m_Sections[m_Sections.Count - 1].m_LeadingEdge < m_LeadingDistance)
            {
                if(safeCount > 100) { break; }
                safeCount++;

                CreateSection(new Vector3(m_Sections[m_Sections.Count - 1].m_Object.transform.position.x + m_Sections[m_Sections.Count - 1].m_LeadingEdge, 0.0f, 0.0f));
            }
        }
    }

    /// <summary>
    /// Entry points for the on-screen buttons. These four only raise the flags that the next Update
    /// reads.
    /// </summary>
    public void LeftLeg()
    {
        m_LeftFoot = true;
    }

    public void RightLeg()
    {
        m_RightFoot = true;
    }

    public void DoJump()
    {
        m_DoJump = true;
    }

    public void DoSlide()
    {
        m_DoSlide = true;
    }
            
    // Update is called once per frame
    private void Update()
    {
		if(Input.GetKeyDown(KeyCode.R))
		{
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
		}

        // Once dead, only retry input is handled. The early return skips speed updates and
        // MoveItems, so the scene stops scrolling.
        if (m_Action == eAction.Dead)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.R))
            {
                UI_InGame t_InGame = FindObjectOfType<UI_InGame>();
                t_InGame.RetryGame();
            }
            return;
        }

        if (Input.GetKeyDown(KeyCode.A)) { m_LeftFoot = true; }
        if (Input.GetKeyDown(KeyCode.LeftArrow)) { m_LeftFoot = true; }

        if (Input.GetKeyDown(KeyCode.D)) { m_RightFoot = true; }
        if (Input.GetKeyDown(KeyCode.RightArrow)) { m_RightFoot = true; }

        if (Input.GetKeyDown(KeyCode.S)) { m_DoSlide = true; }
        if (Input.GetKeyDown(KeyCode.DownArrow)) { m_DoSlide = true; }
        if (Input.GetKeyDown(KeyCode.LeftControl)) { m_DoSlide = true; }

        if (Input.GetKeyDown(KeyCode.W)) { m_DoJump = true; }
        if (Input.GetKeyDown(KeyCode.Space)) { m_DoJump = true; }
        if (Input.GetKeyDown(KeyCode.UpArrow)) { m_DoJump = true; }

        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.P))
        {
            UI_InGame t_InGame = FindObjectOfType<UI_InGame>();
            if (t_InGame != null)
            {
                // A time scale of 0 means the game is paused, so the key toggles the pause. Update
                // still runs while paused, but Time.deltaTime is 0, which freezes movement and
                // timers.
                if (Time.timeScale == 0)
                {
                    t_InGame.ClosePause();
                }
                else
                {
                    t_InGame.OpenPause();
                }
            }
        }

		// Steps must alternate. A left press counts only when the right foot is forward, and a
		// right press only when the left is. A repeated press of the same foot just refreshes the
		// buttons.
		if(m_Action == eAction.Running)
		{
            // *** RUNNING ***
            m_TapDelta += Time.deltaTime;

            if (m_LeftFoot)
            {
                m_LeftFoot = false;
                if (m_IgnoreNextStep || !m_LeftFootForward)
                {
                    m_LeftFootForward = true;
                    // foot can only contribute it's max speed
                    if (m_TapDelta > m_MinTapSpeed) { m_TapDelta = m_MinTapSpeed; }

                    // For example, steps 0.2 s apart store 0.2 for each foot, and any wait longer
                    // than m_MinTapSpeed is stored as m_MinTapSpeed.
                    m_TapDeltas[0] = m_TapDelta;
                    m_TapDelta = 0;

                    m_Stamina += 1.0f;
					if(m_Animator != null)
					{
						m_Animator.SetBool("LeftFootForward", true);
					}
                }
                // The grace from a finished jump or slide covers a single step, then it is
                // cleared.
                if (m_IgnoreNextStep)
                {
                    m_IgnoreNextStep = false;

                }
                UpdateFeetButtons();
            }

            if (m_RightFoot)
            {
                m_RightFoot = false;
                if (m_IgnoreNextStep || m_LeftFootForward)
                {
                    m_LeftFootForward = false;
                    // foot can only contribute it's max speed
                    if (m_TapDelta > m_MinTapSpeed) { m_TapDelta = m_MinTapSpeed; }
                    m_TapDeltas[1] = m_TapDelta;
                    m_TapDelta = 0;

                    m_Stamina += 1.0f;
					if(m_Animator != null)
					{
						m_Animator.SetBool("LeftFootForward", false);
					}
                }
                if (m_IgnoreNextStep)
                {
                    m_IgnoreNextStep = false;

                }
                UpdateFeetButtons();
            }

            // Jumping and sliding can start only from Running. These checks come after step
            // handling, so a step taken in the same frame still counts.
            if (m_DoJump)
            {
                m_DoJump = false;
                m_Action = eAction.Jumping;
                m_JumpTimer = 0.0f;

				m_Jumps++;
				if(m_Animator != null)
				{
					m_Animator.SetBool("IsJumping", true);
					m_Animator.SetInteger("JumpType", Random.Range(0, m_JumpAnimCount));
				}

                // m_Jump must hold at least one clip, because the index is drawn from 0 to Count -
                // 1.
                m_AudioSource.PlayOneShot(m_Jump[Random.Range(0, m_Jump.Count)]);

                if (m_JumpUI != null) { m_JumpUI.SetActive(false); }
                if (m_JumpUIInactive != null) { m_JumpUIInactive.SetActive(true); }
                UpdateFeetButtons();
            }

            if (m_DoSlide)
            {
                m_DoSlide = false;

				m_Slides++;
                m_Action = eAction.Sliding;
				if(m_Animator != null)
				{
					m_Animator.SetBool("IsSliding", true);
				}

                if (m_SlideUI != null) { m_SlideUI.SetActive(false); }
                if (m_SlideUIInactive != null) { m_SlideUIInactive.SetActive(true); }
                UpdateFeetButtons();
            }
		}
		else if(m_Action == eAction.Stopped)
		{
            // *** STOPPED ***
            if (m_LeftFoot || m_RightFoot)
			{
                if(m_LeftFoot)
                {
                    m_LeftFootForward = true;
					if(m_Animator != null)
					{
                        m_Animator.SetBool("LeftFootForward", true);
						m_Animator.SetBool("IsRunning", true);
					}
                }
                else
                {
                    m_LeftFootForward = false;
					if(m_Animator != null)
					{
						m_Animator.SetBool("LeftFootForward", false);
						m_Animator.SetBool("IsRunning", true);
					}
                }
				m_LeftFoot = false;
				m_RightFoot = false;

                m_TargetSpeed = m_MinSpeed;
                // The slowest intervals keep the Running block at m_MinSpeed until steps come in.
                m_TapDeltas[0] = m_TapDeltas[1] = m_MinTapSpeed;
				m_Action = eAction.Running;
                m_TapDelta = 0.0f;
                UpdateFeetButtons();
			}
		}
        else if (m_Action == eAction.Halting)
        {
            // *** HALTING ***

            if (m_LeftFoot || m_RightFoot)
            {
                if (m_LeftFoot)
                {
                    m_LeftFootForward = true;
                    if (m_Animator != null)
                    {
                        m_Animator.SetBool("LeftFootForward", true);
                        m_Animator.SetBool("IsRunning", true);
                    }
                }
                else
                {
                    m_LeftFootForward = false;
                    if (m_Animator != null)
                    {
                        m_Animator.SetBool("LeftFootForward", false);
                        m_Animator.SetBool("IsRunning", true);
                    }
                }
                if (m_Animator != null)
                {
                    m_Animator.SetBool("IsHalting", false);
                }
                m_LeftFoot = false;
                m_RightFoot = false;

                m_TargetSpeed = m_CurrentSpeed;
                m_Action = eAction.Running;
                m_TapDelta = 0.0f;
                UpdateFeetButtons();
            }

            // Checked before this frame's deceleration below, so Stopped is entered on the frame
            // after the speed reaches zero.
            if (m_CurrentSpeed <= 0.0f)
            {
                m_Action = eAction.Stopped;
                m_TargetSpeed = 0.0f;

                if (m_Animator != null)
                {
                    m_Animator.SetBool("IsHalting", false);
                    m_Animator.SetBool("IsRunning", false);
                }
            }
        }
        else if (m_Action == eAction.Jumping)
        {
            // *** JUMPING ***
            m_JumpTimer += Time.deltaTime;
            // While jumping, foot flags are ignored and the target speed is left as it was, so the
            // current speed keeps easing toward the pre-jump target.
            if (m_JumpTimer > m_JumpTime)
            {
                m_JumpTimer = 0.0f;
                m_Action = eAction.Running;
                m_IgnoreNextStep = true;
                UpdateFeetButtons();

                // penalty
                m_TapDelta = -0.3f;

                if (m_JumpUI != null) { m_JumpUI.SetActive(true); }
                if (m_JumpUIInactive != null) { m_JumpUIInactive.SetActive(false); }

				if(m_Animator != null)
				{
                    m_Animator.SetBool("IsJumping", false);
				}
            }
            if (m_Player != null)
            {
                // This sets the whole position, so x and z stay 0 and only height changes. The
                // timer is reset to 0 before this line on the landing frame, so the curve returns
                // 0 and the player lands at y 0.
                m_Player.transform.position = Vector3.up * (m_JumpCurve.Evaluate(m_JumpTimer / m_JumpTime) * m_JumpHeight);
            }
        }
        else if(m_Action == eAction.Sliding)
        {
            // *** SLIDING ***
            m_PowerSlideTimer += Time.deltaTime;
            // Timed like the jump, but nothing moves the player during a slide.
            if (m_PowerSlideTimer > m_PowerSlideTime)
            {
                m_PowerSlideTimer = 0.0f;
                m_Action = eAction.Running;
                m_IgnoreNextStep = true;
                UpdateFeetButtons();

                // penalty
                m_TapDelta = -0.3f;

                if (m_SlideUI != null) { m_SlideUI.SetActive(true); }
                if (m_SlideUIInactive != null) { m_SlideUIInactive.SetActive(false); }

				if(m_Animator != null)
				{
					m_Animator.SetBool("IsSliding", false);
				}
            }
        }

        // Clamped to m_StaminaLimit before decay. At the defaults, a full bar of 200 drains in
        // about 67 seconds with no steps.
        if (m_Stamina > 0.0f)
        {
            if (m_Stamina > m_StaminaLimit)
            {
                m_Stamina = m_StaminaLimit;
            }
            m_Stamina -= m_StaminaDecayRate * Time.deltaTime;
            if (m_Stamina < 0.0f)
            {
                m_Stamina = 0;
            }
        }

		if(m_Action == eAction.Running)
		{
			// For example, an average interval of 0.275 gives InverseLerp(0.05, 0.5) = 0.5, so the
			// target is Lerp(5, 20, 0.5) = 12.5. An average of 0.5 or more gives 5, and 0.05 or
			// less gives 20.
			float t_FootSpeed = (m_TapDeltas[0] + m_TapDeltas[1]) / 2.0f;
			m_TargetSpeed = Mathf.Lerp(m_MinSpeed, m_MaxSpeed, 1.0f - Mathf.InverseLerp(m_MaxTapSpeed, m_MinTapSpeed, t_FootSpeed));

            // A halt needs no step for longer than m_MinTapSpeed plus another m_HaltSlideDelay. At
            // the defaults that is 0.8 s. The timer resets as soon as a step brings the interval
            // back under the limit.
            if (m_TapDelta > m_MinTapSpeed)
            {
                m_HaltSlideTimer += Time.deltaTime;
                if (m_HaltSlideTimer >= m_HaltSlideDelay)
                {
                    m_HaltSlideTimer = 0.0f;
                    m_Action = eAction.Halting;
                    UpdateFeetButtons();
                    if (m_Animator != null)
                    {
                        m_Animator.SetBool("IsHalting", true);
                    }
                }
            }
            else if (m_HaltSlideTimer != 0.0f)
            {
                m_HaltSlideTimer = 0.0f;
            }
		}

        if (m_TargetSpeed < 0.0f)
        {
            m_TargetSpeed = 0.0f;
        }

        // Halting ignores the target and brakes toward 0 at m_HaltSlideDeceleration. Every other
        // state eases toward the target, using separate rates up and down. MoveTowards never
        // overshoots.
        if (m_Action == eAction.Halting)
        {
            if (!Mathf.Approximately(m_CurrentSpeed, 0.0f))
            {
                m_CurrentSpeed = Mathf.MoveTowards(m_CurrentSpeed, 0.0f, m_HaltSlideDeceleration * Time.deltaTime);
            }
        }
        else if (!Mathf.Approximately(m_CurrentSpeed, m_TargetSpeed))
        {
            if (m_CurrentSpeed < m_TargetSpeed)
            {
                m_CurrentSpeed = Mathf.MoveTowards(m_CurrentSpeed, m_TargetSpeed, m_Acceleration * Time.deltaTime);
            }
            else
            {
                m_CurrentSpeed = Mathf.MoveTowards(m_CurrentSpeed, m_TargetSpeed, m_Deceleration * Time.deltaTime);
            }
        }
        // Run time only counts while actually moving faster than 0.2 units per second.
        if(m_CurrentSpeed > 0.2f)
        {
            m_TimeSpent += Time.deltaTime;
        }

		// MoveItems scrolls the world by this same amount. That keeps m_DistanceTraveled, hurdle
		// distances and the flag position on one scale.
		m_DistanceTraveled += m_CurrentSpeed * Time.deltaTime;

        // Inputs that the current state did not use are dropped, for example foot presses during a
        // jump.
        m_LeftFoot = false;
        m_RightFoot = false;
        m_DoJump = false;
        m_DoSlide = false;

		MoveItems();

        if (m_Score != null)
        {
            m_Score.text = ((int)(m_DistanceTraveled + m_HurdleScore)).ToString();
        }

        if(m_Camera != null && m_MinTarget != null && m_MaxTarget != null)
        {
            // The camera blends between the two targets by the fraction of maximum speed, so at
            // half speed it aims halfway. Movement is limited to m_MoveSpeed units per second, and
            // rotation to three times that in degrees per second.
            m_Camera.transform.position = Vector3.MoveTowards(m_Camera.transform.position, Vector3.Lerp(m_MinTarget.transform.position, m_MaxTarget.transform.position, m_CurrentSpeed / m_MaxSpeed), m_MoveSpeed * Time.deltaTime);
            m_Camera.transform.rotation = Quaternion.RotateTowards(m_Camera.transform.rotation, Quaternion.Lerp(m_MinTarget.transform.rotation, m_MaxTarget.transform.rotation, m_CurrentSpeed / m_MaxSpeed), (m_MoveSpeed * 3.0f) * Time.deltaTime);
        }
    }

    #endregion

    private void MoveItems()
    {
        // The flag scrolls with the world. Its particle spawns once, on the first frame the flag's
        // x drops below 0.
        if (m_Flagpole != null)
        {
            m_Flagpole.transform.position += Vector3.right * (-m_CurrentSpeed * Time.deltaTime);

            if (!m_HighScoreTriggered)
            {
                if (m_Flagpole.transform.position.x < 0.0f)
                {
                    m_HighScoreTriggered = true;
                    if (m_HighScorePassParticle != null)
                    {
                        GameObject t_Particle = Instantiate(m_HighScorePassParticle);
                        t_Particle.transform.position = m_Flagpole.transform.position + (Vector3.up * m_HighScoreParticleHeight);
                    }
                }
            }
        }

        // Move chunks
        for (int i = 0; i < m_Sections.Count; ++i)
        {
            m_Sections[i].m_Object.transform.position += Vector3.right * (-m_CurrentSpeed * Time.deltaTime);
        }

        // Spawn extra chunks
        if (m_Sections[m_Sections.Count - 1].m_Object.transform.position.x + m_Sections[m_Sections.Count - 1].m_LeadingEdge < m_LeadingDistance)
        {
            CreateSection(new Vector3(m_Sections[m_Sections.Count - 1].m_Object.transform.position.x + m_Sections[m_Sections.Count - 1].m_LeadingEdge, 0.0f, 0.0f));
        }

        // Destroy behind chunks
        if (m_Sections[0].m_Object.transform.position.x + m_Sections[0].m_LeadingEdge < -m_TrailingDistance)
        {
            Destroy(m_Sections[0].m_Object);
            m_Sections.RemoveAt(0);
        }

        // Move hurdles
        for (int i = 0; i < m_Hurdles.Count; ++i)
        {
            m_Hurdles[i].transform.position += Vector3.right * (-m_CurrentSpeed * Time.deltaTime);
            // A hurdle scores on the first frame its x passes 0, and m_Counted stops it from
            // scoring again.
            if (!m_Hurdles[i].m_Counted)
            {
                if (m_Hurdles[i].transform.position.x < 0.0f)
                {
                    m_HurdleScore += m_ScorePerHurdle;
                    m_Hurdles[i].m_Counted = true;
                    m_HurdlesJumped++;
                }
            }
        }

        // Spawn extra hurdles
        if (m_NextDistance < m_DistanceTraveled + m_LeadingDistance + 10.0f)
        {
            CreateHurdle();
        }

        // destroy behind hurdles
        if (m_Hurdles.Count > 0)
        {
            if (m_Hurdles[0].transform.position.x + 10.0f < -m_TrailingDistance)
            {
                Destroy(m_Hurdles[0].gameObject);
                m_Hurdles.RemoveAt(0);
            }
            else if (m_Hurdles[0].transform.position.y < -10.0f)
            {
                Destroy(m_Hurdles[0].gameObject);
                m_Hurdles.RemoveAt(0);
            }
        }
    }

    private void UpdateFeetButtons()
    {
        // While running normally, only the foot that will be accepted next is shown as pressable.
        // In every other state, and during the step grace after a jump or slide, both feet are
        // shown as pressable.
        if (m_Action == eAction.Running && !m_IgnoreNextStep)
        {
            if (m_LeftFootForward)
            {
                if (m_LeftFootUI != null)
                {
                    m_LeftFootUI.SetActive(false);
                }
                if (m_LeftFootUIInactive != null)
                {
                    m_LeftFootUIInactive.SetActive(true);
                }

                if (m_RightFootUI != null)
                {
                    m_RightFootUI.SetActive(true);
                }
                if (m_RightFootUIInactive != null)
                {
                    m_RightFootUIInactive.SetActive(false);
                }
            }
            else
            {
                if (m_LeftFootUI != null)
                {
                    m_LeftFootUI.SetActive(true);
                }
                if (m_LeftFootUIInactive != null)
                {
                    m_LeftFootUIInactive.SetActive(false);
                }

                if (m_RightFootUI != null)
                {
                    m_RightFootUI.SetActive(false);
                }
                if (m_RightFootUIInactive != null)
                {
                    m_RightFootUIInactive.SetActive(true);
                }
            }
        }
        else
        {
            if (m_LeftFootUI != null)
            {
                m_LeftFootUI.SetActive(true);
            }
            if (m_LeftFootUIInactive != null)
            {
                m_LeftFootUIInactive.SetActive(false);
            }

            if (m_RightFootUI != null)
            {
                m_RightFootUI.SetActive(true);
            }
            if (m_RightFootUIInactive != null)
            {
                m_RightFootUIInactive.SetActive(false);
            }
        }
    }

    public float SpeedTime
    {
        // Gives 0 at m_MinSpeed or slower and 1 at m_MaxSpeed, clamped between them.
        get { return Mathf.InverseLerp(m_MinSpeed, m_MaxSpeed, m_CurrentSpeed); }
    }

    public int Score
    {
        // For example, a distance of 1234.6 plus 2000 of hurdle score with the bonus gives 3234.6
        // × 1.25 = 4043.25, which truncates to 4043.
        get { return (int)((m_DistanceTraveled + m_HurdleScore) * (m_ScoreBonus ? 1.25f : 1.0f)); }
    }

    public void TriggerStop()
    {
		m_Action = eAction.Failing;
        m_TargetSpeed = 0.0f;

        m_Action = eAction.Dead;
        if (m_GameOver != null)
        {
            m_GameOver.SetActive(true);
        }
        if (m_GameOverScore != null)
        {
            m_GameOverScore.text = Score.ToString();
        }

        // Poses the ragdoll to match the player. Each ragdoll transform takes the world position
        // and rotation of the first player transform with the same name. Unmatched parts keep the
        // prefab pose.
        GameObject t_Ragdoll = Instantiate(m_Ragdoll);
        Transform[] t_RagdollList = t_Ragdoll.GetComponentsInChildren<Transform>();
        Transform[] t_PlayerList = m_Player.GetComponentsInChildren<Transform>();
        for (int ragdollIndex = 0; ragdollIndex < t_RagdollList.Length; ++ragdollIndex)
        {
            for (int playerIndex = 0; playerIndex < t_PlayerList.Length; ++playerIndex)
            {
                if (t_PlayerList[playerIndex].name.CompareTo(t_RagdollList[ragdollIndex].name) == 0)
                {
                    t_RagdollList[ragdollIndex].position = t_PlayerList[playerIndex].position;
                    t_RagdollList[ragdollIndex].rotation = t_PlayerList[playerIndex].rotation;
                    break;
                }
            }
        }

        // Only the first Rigidbody found gets the launch, moving along +x at three times the speed
        // at death.
        Rigidbody t_Body = t_Ragdoll.GetComponentInChildren<Rigidbody>();
        if (t_Body != null)
        {
            t_Body.velocity = Vector3.right * m_CurrentSpeed * 3.0f;
        }

        // The saved best is distance only, without hurdle score. That matches how Start positions
        // the flag.
        if (m_DistanceTraveled > m_HighScore)
        {
            PlayerPrefs.SetFloat("highscore", m_DistanceTraveled);
            PlayerPrefs.Save();
        }

        // The coroutine runs on this component, so it continues after the player object is
        // destroyed.
        StartCoroutine(HandleOnlineStuff());

        Destroy(m_Player);
    }

    private void MeasureSection(GameObject a_Section, ref cDistance a_Distance)
    {
        // Finds the section's x extents from all mesh vertices, measured relative to the section
        // root. Children with IgnoreVerts are left out.
        MeshFilter[] t_Filters = a_Section.GetComponentsInChildren<MeshFilter>();
        // These sentinels are replaced by the first vertex's x. A section with no counted meshes
        // keeps them.
        float t_Right = -1000.0f;
        float t_Left = 1000.0f;
        if (t_Filters != null && t_Filters.Length > 0)
        {
            foreach (MeshFilter filter in t_Filters)
            {
                IgnoreVerts t_Ignore = filter.gameObject.GetComponent<IgnoreVerts>();
                if(t_Ignore != null)
                {
                    continue;
                }
                Vector3[] t_Verts = filter.sharedMesh.vertices;
                foreach (Vector3 vert in t_Verts)
                {
                    Vector3 t_World = filter.gameObject.transform.TransformPoint(vert) - a_Section.transform.position;
                    if (t_World.x > t_Right) { t_Right = t_World.x; }
                    if (t_World.x < t_Left) { t_Left = t_World.x; }
                }
            }
        }

        // The trailing edge is the minimum x and the leading edge the maximum. An existing
        // cDistance is updated in place, and a null one is replaced.
        if (a_Distance == null)
        {
            a_Distance = new cDistance(t_Left, t_Right);
        }
        else
        {
            a_Distance.m_LeadingEdge = t_Right;
            a_Distance.m_TrailingEdge = t_Left;
        }
    }

    /// <summary>
    /// Places a section so its left edge sits at a_Position, then charges its length to the biome's
    /// remaining span. A biome runs as start piece, segments, then end piece.
    /// </summary>
    private void CreateSection(Vector3 a_Position)
    {
		cBiome t_Biome = m_Biomes[m_CurrentBiome];
        GameObject t_Section = null;
        // Each biome supplies its start piece first. The piece's length is charged against the
        // span just drawn for that biome.
        if (t_Biome.m_StartObject != null && !m_SpawnedStart)
        {
            m_SpawnedStart = true;
            t_Section = Instantiate(t_Biome.m_StartObject);
            t_Section.transform.parent = m_SectionContainer.transform;
            t_Section.transform.localPosition = a_Position + Vector3.right * -t_Biome.m_StartDistance.m_TrailingEdge;
            m_Sections.Add(new cSection(t_Section, t_Biome.m_StartDistance.m_TrailingEdge, t_Biome.m_StartDistance.m_LeadingEdge));
            m_AmountRemaining -= t_Biome.m_StartDistance.m_LeadingEdge - t_Biome.m_StartDistance.m_TrailingEdge;
            return;
        }
        // The end piece is placed once the remaining span is shorter than the end piece. For
        // example, with 30 remaining, segments of 10 and an end of 12, two segments leave 10 and
        // the next call places the end. Placing it picks the next biome and clears both flags so
        // that biome's start comes next.
        if (t_Biome.m_EndObject != null && !m_SpawnedEnd && (t_Biome.m_EndDistance.m_LeadingEdge - t_Biome.m_EndDistance.m_TrailingEdge > m_AmountRemaining))
        {
            m_SpawnedEnd = true;
            t_Section = Instantiate(t_Biome.m_EndObject);
            t_Section.transform.parent = m_SectionContainer.transform;
            t_Section.transform.localPosition = a_Position + Vector3.right * -t_Biome.m_EndDistance.m_TrailingEdge;
            m_Sections.Add(new cSection(t_Section, t_Biome.m_EndDistance.m_TrailingEdge, t_Biome.m_EndDistance.m_LeadingEdge));
            m_CurrentBiome = Random.Range(1, m_Biomes.Count);
            m_AmountRemaining = Random.Range(m_Biomes[m_CurrentBiome].m_MinimumSpan, m_Biomes[m_CurrentBiome].m_MaximumSpan);
            m_SpawnedStart = false;
            m_SpawnedEnd = false;
            return;
        }

        int t_Index = Random.Range(0, t_Biome.m_Segments.Count);
        t_Section = Instantiate(t_Biome.m_Segments[t_Index]);
        t_Section.transform.parent = m_SectionContainer.transform;
        // Shifting by the negative trailing edge puts the segment's left edge at a_Position. For
        // example, a segment spanning -5 to 5 placed at 8 gets its origin at 13.
        t_Section.transform.localPosition = a_Position + Vector3.right * -t_Biome.m_SegmentDistance[t_Index].m_TrailingEdge;
        m_Sections.Add(new cSection(t_Section, t_Biome.m_SegmentDistance[t_Index].m_TrailingEdge, t_Biome.m_SegmentDistance[t_Index].m_LeadingEdge));
        m_AmountRemaining -= t_Biome.m_SegmentDistance[t_Index].m_LeadingEdge - t_Biome.m_SegmentDistance[t_Index].m_TrailingEdge;

        // A biome with no end piece switches as soon as its span goes negative, with no closing
        // piece.
        if (t_Biome.m_EndObject == null && m_AmountRemaining < 0.0f)
        {
            m_CurrentBiome = Random.Range(1, m_Biomes.Count);
            m_AmountRemaining = Random.Range(m_Biomes[m_CurrentBiome].m_MinimumSpan, m_Biomes[m_CurrentBiome].m_MaximumSpan);
            m_SpawnedStart = false;
            m_SpawnedEnd = false;
        }
    }

    public IEnumerator HandleOnlineStuff()
    {
        // Posts the run's stats as a form. Each value is also sent through RunHash with its own
        // two-character prefix, so equal values in different fields get different signatures.
        WWWForm form = new WWWForm();
        string t_Username = PlayerPrefs.GetString("username");

        form.AddField("score", Score.ToString());
        form.AddField("username", t_Username);
        form.AddField("distance", ((int)m_DistanceTraveled).ToString());
        form.AddField("hurdles", m_HurdlesJumped.ToString());
        form.AddField("jumps", m_Jumps.ToString());
        form.AddField("slides", m_Slides.ToString());
        form.AddField("timespent", ((int)m_TimeSpent).ToString());
        // m_CurrentBiome is the biome being generated ahead, which can differ from the one under
        // the player at death.
        form.AddField("biome", m_Biomes[m_CurrentBiome].m_Name);
        form.AddField("obstacle", m_Obstacle);

        form.AddField("scoreHash", RunHash("1l" + Score.ToString()));
        form.AddField("distanceHash", RunHash("2k" + ((int)m_DistanceTraveled).ToString()));
        form.AddField("hurdlesHash", RunHash("3j" + m_HurdlesJumped.ToString()));
        form.AddField("jumpsHash", RunHash("4i" + m_Jumps.ToString()));
        form.AddField("slidesHash", RunHash("5h" + m_Slides.ToString()));
        form.AddField("timespentHash", RunHash("6g" + ((int)m_TimeSpent).ToString()));
        form.AddField("biomeHash", RunHash("7f" + m_Biomes[m_CurrentBiome].m_Name));
        form.AddField("obstacleHash", RunHash("8e" + m_Obstacle));

        string url = "http://scores.example/jumpylegs/submitscore.php";
        WWW www = new WWW(url, form);

        // Waits until the request finishes without blocking frames.
        yield return www;

        if (m_GlobalRank != null)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                // The reply is split on '|'. The first item is shown as the rank and the second is
                // kept in m_ModDate.
                string[] t_Items = www.text.Split('|');
                m_GlobalRank.text = t_Items[0];
                m_ModDate = t_Items[1];
            }
            else
            {
                m_GlobalRank.text = "Unable to Connect";
            }
        }
    }

    private void CreateHurdle()
    {
        if (m_Biomes[m_CurrentBiome].m_Hurdles.Count == 0)
        {
            return;
        }

        // The prefab must carry a Hurdle component, because its gap values are read below.
        GameObject t_HurdleObject = Instantiate(m_Biomes[m_CurrentBiome].m_Hurdles[Random.Range(0, m_Biomes[m_CurrentBiome].m_Hurdles.Count)]);
        Hurdle t_Hurdle = t_HurdleObject.GetComponent<Hurdle>();
        t_HurdleObject.transform.parent = m_SectionContainer.transform;
        // The container sits at the world origin, so this puts the hurdle (m_NextDistance -
        // m_DistanceTraveled) units ahead of the player, one unit up.
        t_HurdleObject.transform.localPosition = Vector3.right * (m_NextDistance - m_DistanceTraveled) + Vector3.up;
        m_Hurdles.Add(t_Hurdle);

        float t_Percentage = m_DistanceTraveled / m_DistanceToFullHard;

        // For example, at half difficulty the extra gap is drawn between Lerp(10, 1, 0.5) = 5.5
        // and Lerp(60, 6, 0.5) = 33, and the hurdle's own leading and trailing gaps are added on
        // top.
        m_NextDistance += t_Hurdle.m_TrailingGap + t_Hurdle.m_LeadingGap + Random.Range(Mathf.Lerp(m_MaxMinGap, m_MinMinGap, t_Percentage), Mathf.Lerp(m_MaxMaxGap, m_MinMaxGap, t_Percentage));
    }
}

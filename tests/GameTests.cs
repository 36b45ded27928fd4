/*
 * Drives the Game and Menu scenes frame by frame through Play and checks LevelController and UI
 * fields after each stretch of input: running cadence and speed, halting, jumps, slides, track
 * layout and biomes, hurdle spacing and scoring, death, the saved best, pausing, restarting and
 * the menu panels. Engine state, PlayerPrefs and Play's step counter are global and shared, so
 * every test loads its own scene first, and tests that read PlayerPrefs set them before loading.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
    [Fact]
    public void QuickAlternateStepsRaiseTheSpeedAndARepeatedFootIsIgnored()
    {
        // Without hurdles the first one sits at 1e6, so nothing interrupts the run.
        LevelController t_Level = Play.Game();
        Play.Frames(1, KeyCode.A);
        Assert.Equal(eAction.Running, t_Level.m_Action);
        // Pressing A twice in a row leaves the foot and the stamina unchanged, so the repeat
        // counts for nothing.
        Play.Frames(1, KeyCode.A);
        Assert.True(t_Level.m_LeftFootForward);
        Assert.Equal(0, t_Level.m_Stamina);
        Play.Frames(1, KeyCode.D);
        Assert.False(t_Level.m_LeftFootForward);
        Assert.True(t_Level.m_Stamina > 0.8f);

        // Four steps spaced 13 frames apart (12 idle frames plus the step) give a slow cadence
        // whose target speed is kept for comparison.
        for (int i = 0; i < 4; ++i) { Play.Frames(12); Play.Frames(1, i % 2 == 0 ? KeyCode.A : KeyCode.D); }
        float t_Slow = t_Level.m_TargetSpeed;
        // Play.Run steps on every frame, which is the fastest cadence, and that lifts the target
        // to m_MaxSpeed.
        Play.Run(10);
        Assert.True(t_Slow < 10 && t_Level.m_TargetSpeed == t_Level.m_MaxSpeed);
        Assert.True(t_Level.m_CurrentSpeed > 0);
    }

    [Fact]
    public void WithoutStepsTheRunHaltsThenStops()
    {
        LevelController t_Level = Play.Game();
        // After 30 frames of steps come 30 frames with no key, which leaves the run halting; it is
        // stopped at zero speed within 90 more.
        Play.Run(30);
        Play.Frames(30);
        Assert.Equal(eAction.Halting, t_Level.m_Action);
        Play.Frames(90);
        Assert.Equal(eAction.Stopped, t_Level.m_Action);
        Assert.Equal(0, t_Level.m_CurrentSpeed);
    }

    [Fact]
    public void AJumpFollowsTheCurveWithASoundThenLands()
    {
        LevelController t_Level = Play.Game();
        // The run is started with one step before the jump is tried.
        Play.Frames(1, KeyCode.A);
        // Play.Output captures console writes for just the Space frame, and that is where the jump
        // sound is reported.
        Assert.Contains("sound: Jump", Play.Output(() => Play.Frames(1, KeyCode.Space)));
        Assert.Equal(eAction.Jumping, t_Level.m_Action);
        // At 36 frames into the jump the player is above 1.4; by frame 96 it is back on the ground
        // at exactly y = 0 and running again.
        Play.Frames(36);
        Assert.True(t_Level.m_Player.transform.position.y > 1.4f);
        Play.Frames(60);
        Assert.Equal(eAction.Running, t_Level.m_Action);
        Assert.Equal(0, t_Level.m_Player.transform.position.y);
    }

    [Fact]
    public void ASlideLastsItsTime()
    {
        LevelController t_Level = Play.Game();
        Play.Frames(1, KeyCode.A);
        Play.Frames(1, KeyCode.S);
        Assert.Equal(eAction.Sliding, t_Level.m_Action);
        Assert.Equal(1, t_Level.m_Slides);
        // With the S frame counted, the slide is still on after 86 frames and over by 96.
        Play.Frames(85);
        Assert.Equal(eAction.Sliding, t_Level.m_Action);
        Play.Frames(10);
        Assert.Equal(eAction.Running, t_Level.m_Action);
    }

    private static float Edge(Transform a_Piece, bool a_Leading)
    {
        // Vertices are in mesh space, so only position.x is added and rotation and scale are left
        // out; Max and Min throw if the mesh has no vertices.
        IEnumerable<float> t_Xs = a_Piece.GetComponent<MeshFilter>().sharedMesh.vertices.Select(a_Vertex => a_Vertex.x);
        return a_Piece.position.x + (a_Leading ? t_Xs.Max() : t_Xs.Min());
    }

    [Fact]
    public void TrackIsLaidEdgeToEdgeAheadRemovedBehindAndMovesOnToBiomesOneToN()
    {
        LevelController t_Level = Play.Game();
        // One more frame runs before the biome data is read.
        Play.Frames(1);
        cDistance t_Wide = t_Level.m_Biomes[0].m_SegmentDistance[1];
        Assert.Equal(8, t_Wide.m_LeadingEdge - t_Wide.m_TrailingEdge);

        List<int> t_Biomes = new List<int>();
        for (int i = 0; i < 600; ++i)
        {
            Play.Run(1);
            Transform t_Track = Play.Find("Chunk Container").transform;
            // Children are assumed to be in track order, and each piece's leading edge must meet
            // the next one's trailing edge to two decimals, which means no gaps or overlaps.
            for (int j = 1; j < t_Track.childCount; ++j)
            {
                Assert.Equal(Edge(t_Track.GetChild(j - 1), true), Edge(t_Track.GetChild(j), false), 2);
            }
            // The first piece's front may be at most 1 unit behind -m_TrailingDistance, which
            // shows that pieces left behind are removed.
            Assert.True(Edge(t_Track.GetChild(0), true) > -t_Level.m_TrailingDistance - 1);
            Assert.True(Edge(t_Track.GetChild(t_Track.childCount - 1), true) >= t_Level.m_LeadingDistance);
            t_Biomes.Add(t_Level.m_CurrentBiome);
        }
        // The opening stretch in biome 0 is dropped; after that the biome must change within 600
        // frames and stay in 1..2 without going back to 0.
        List<int> t_Later = t_Biomes.SkipWhile(a_Biome => a_Biome == 0).ToList();
        Assert.NotEmpty(t_Later);
        Assert.All(t_Later, a_Biome => Assert.InRange(a_Biome, 1, 2));
    }

    /// <summary>
    /// Runs through the hurdles with no collider on the player; checks each is spawned ahead and
    /// scored once, and returns the gaps between them.
    /// </summary>
    private static List<float> HurdleGaps(LevelController a_Level, int a_Frames)
    {
        // Spots are track positions in first-seen order, seen hurdles are checked once for
        // spawning ahead, and passed hurdles are those with x below 0.
        List<float> t_Spots = new List<float>();
        HashSet<Hurdle> t_Seen = new HashSet<Hurdle>();
        HashSet<Hurdle> t_Passed = new HashSet<Hurdle>();
        for (int i = 0; i < a_Frames; ++i)
        {
            Play.Run(1);
            foreach (Hurdle t_Hurdle in Object.FindObjectsOfType<Hurdle>())
            {
                float t_X = t_Hurdle.transform.position.x;
                if (t_Seen.Add(t_Hurdle))
                {
                    Assert.True(t_X > 0);
                    // Adding the distance travelled turns screen x into track position; for
                    // example, x 20 at distance 100 gives 120.
                    t_Spots.Add(t_X + a_Level.m_DistanceTraveled);
                }
                if (t_X < 0) { t_Passed.Add(t_Hurdle); }
            }
            // The count of passed hurdles has to match the jumped count and 1000 points each on
            // every frame, so no hurdle is scored twice.
            Assert.Equal(t_Passed.Count, a_Level.m_HurdlesJumped);
            Assert.Equal(1000 * t_Passed.Count, a_Level.m_HurdleScore);
        }
        // The index refers to the skipped list, so t_Spots[a_Index] is the spot before; spots 30,
        // 45, 52 give gaps 15 and 7.
        return t_Spots.Skip(1).Select((a_Spot, a_Index) => a_Spot - t_Spots[a_Index]).ToList();
    }

    [Fact]
    public void HurdlesComeAheadWithGapsThatShrinkWithDistanceAndScoreOnceEach()
    {
        LevelController t_Level = Play.Game(true);
        // With the collider gone, hurdles pass through the player without ending the run.
        Object.DestroyImmediate(t_Level.m_Player.GetComponent<BoxCollider>());
        List<float> t_Early = HurdleGaps(t_Level, 400);
        Assert.NotEmpty(t_Early);
        // The floor shrinks as the run goes on, so the distance reached gives the lowest one.
        float t_Floor = 4 + Mathf.Lerp(10, 1, t_Level.m_DistanceTraveled / 3000);
        Assert.All(t_Early, a_Gap => Assert.InRange(a_Gap, t_Floor, 64));
        Assert.True(t_Level.m_HurdlesJumped > 0);

        t_Level = Play.Game(true);
        Object.DestroyImmediate(t_Level.m_Player.GetComponent<BoxCollider>());
        Play.Frames(1);
        // The run jumps to distance 3000 and the next hurdle is set 20 further on, so the late
        // gaps are measured at the clamped floor of 5.
        t_Level.m_DistanceTraveled = 3000;
        t_Level.m_NextDistance = 3020;
        List<float> t_Late = HurdleGaps(t_Level, 200);
        Assert.True(t_Late.Count > 5);
        Assert.All(t_Late, a_Gap => Assert.InRange(a_Gap, 5, 10));
    }

    [Fact]
    public void AHurdleEndsTheRunWithTheRagdollInThePlayersPose()
    {
        // The best is reset to 0 so this run's distance replaces it.
        PlayerPrefs.SetFloat("highscore", 0);
        LevelController t_Level = Play.Game(true);
        Play.Frames(1);
        Transform t_Head = Play.Find("Head").transform;
        // The head is moved to an unusual local pose, and the ragdoll head matching its world
        // position shows that the pose is copied and not left at the default.
        t_Head.localPosition = new Vector3(0.3f, 0.6f, 0.1f);
        Vector3 t_Pose = t_Head.position;
        // The collider stays on, so a hurdle ends the run within 300 frames.
        for (int i = 0; i < 300 && t_Level.m_Action != eAction.Dead; ++i) { Play.Run(1); }

        Assert.Equal(eAction.Dead, t_Level.m_Action);
        Assert.True(t_Level.m_GameOver.activeSelf);
        Assert.Equal(t_Level.Score.ToString(), t_Level.m_GameOverScore.text);
        Assert.Equal("Fence", t_Level.m_Obstacle);
        // A destroyed Unity object converts to false, which shows the player was removed.
        Assert.False(t_Level.m_Player);
        Transform t_Ragdoll = Play.Find("Ragdoll(Clone)").transform;
        Assert.Equal(t_Pose, t_Ragdoll.GetComponentsInChildren<Transform>().First(a_Bone => a_Bone.name == "Head").position);
        // What is saved as the best is the distance, not the score with hurdle points.
        Assert.Equal(t_Level.m_DistanceTraveled, PlayerPrefs.GetFloat("highscore"));
    }

    [Fact]
    public void TheScoreTextShowsDistancePlusHurdlePoints()
    {
        LevelController t_Level = Play.Game();
        Play.Run(60);
        // The hurdle score is set directly, and one more frame refreshes the text.
        t_Level.m_HurdleScore = 2000;
        Play.Run(1);
        // The sum is truncated, so a distance of 37.6 shows as "2037".
        Assert.Equal(((int)(t_Level.m_DistanceTraveled + 2000)).ToString(), t_Level.m_Score.text);
    }

    [Fact]
    public void TheFlagStandsAtTheSavedBestAndBurstsWhenPassed()
    {
        PlayerPrefs.SetFloat("highscore", 15);
        LevelController t_Level = Play.Game();
        Play.Frames(1);
        GameObject t_Flag = Play.Find("Flag(Clone)");
        // The flag's x equals the saved best of 15, which measures from the start of the run.
        Assert.Equal(15, t_Flag.transform.position.x);
        while (t_Level.m_DistanceTraveled < 14) { Play.Run(1); }
        Assert.Null(Play.Find("FlagParticle(Clone)"));
        Play.Run(10);
        Assert.NotNull(Play.Find("FlagParticle(Clone)"));
        // The flag scrolls with the world, so its x stays at 15 minus the distance travelled.
        Assert.Equal(15 - t_Level.m_DistanceTraveled, t_Flag.transform.position.x, 3);
    }

    [Fact]
    public void PauseStopsTimeAndSwapsThePanels()
    {
        Play.Game();
        UI_InGame t_UI = Object.FindObjectOfType<UI_InGame>();
        // Escape pauses the game: time stops, the game panel hides and the pause panel shows; the
        // next key resumes and swaps them back.
        Play.Frames(1, KeyCode.Escape);
        Assert.Equal(0, Time.timeScale);
        Assert.False(t_UI.m_GameUI.activeSelf);
        Assert.True(t_UI.m_PauseUI.activeSelf);
        Play.Frames(1, KeyCode.LeftCurlyBracket);
        Assert.Equal(1, Time.timeScale);
        Assert.True(t_UI.m_GameUI.activeSelf);
        Assert.False(t_UI.m_PauseUI.activeSelf);
    }

    [Fact]
    public void RAndReturnAfterDeathRestartAndChangeToSceneLoadsTheMenu()
    {
        LevelController t_Level = Play.Game();
        // R replaces the level mid-run, so the old controller reads as destroyed.
        Play.Frames(1, KeyCode.R);
        Assert.False(t_Level);
        t_Level = Object.FindObjectOfType<LevelController>();
        // Return does nothing while the run is live; once TriggerStop ends it, Return reloads the
        // Game scene.
        Play.Frames(1, KeyCode.Return);
        Assert.True(t_Level);
        t_Level.TriggerStop();
        Play.Frames(1, KeyCode.Return);
        Assert.False(t_Level);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);

        Object.FindObjectOfType<UI_InGame>().ChangeToScene("Menu");
        Play.Frames(1);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MenuPanelsToggleAndQuitEndsTheProgram()
    {
        Play.Load("Menu");
        Menu_Credits t_Menu = Object.FindObjectOfType<Menu_Credits>();
        t_Menu.ToggleCredits();
        Assert.False(t_Menu.m_MainUI.activeSelf);
        Assert.True(t_Menu.m_CreditsUI.activeSelf);
        t_Menu.ToggleCredits();
        Assert.True(t_Menu.m_MainUI.activeSelf);
        Assert.False(t_Menu.m_CreditsUI.activeSelf);
        t_Menu.ToggleControls();
        Assert.True(t_Menu.m_ControlsUI.activeSelf);
        t_Menu.Quit();
        Assert.True(Application.m_Quit);
        // Application.m_Quit is static, so it is cleared here so it doesn't carry into other
        // tests.
        Application.m_Quit = false;
    }

    [Fact]
    public void TheNameFieldTakesOnlySafeCharactersAndIsSaved()
    {
        PlayerPrefs.SetString("username", "Ann");
        Play.Load("Menu");
        Play.Frames(1);
        InputField t_Field = Object.FindObjectOfType<InputField>();
        Assert.Equal("Ann", t_Field.text);
        // Typed one character at a time, '!' and '#' are rejected while the space, the letters and
        // '_' are kept.
        foreach (char t_Char in " B!o#b_") { t_Field.Type(t_Char); }
        Assert.Equal("Ann Bob_", t_Field.text);
        Object.FindObjectOfType<Menu_NameSaver>().SaveName();
        Assert.Equal("Ann Bob_", PlayerPrefs.GetString("username"));
    }

    [Fact]
    public void SpeedLinesBurstWithTheWindOnlyAboveEightyPercent()
    {
        LevelController t_Level = Play.Game();
        SpeedParticleController t_Lines = Object.FindObjectOfType<SpeedParticleController>();
        ParticleSystem t_System = t_Lines.GetComponent<ParticleSystem>();
        AudioSource t_Wind = t_Lines.GetComponent<AudioSource>();
        // After 60 frames of steps the speed is not high enough yet, so there are no lines and no
        // wind.
        Play.Run(60);
        Assert.Equal(0, t_System.particleCount);
        Assert.Equal(0, t_Wind.volume);
        Play.Run(90);
        Assert.True(t_Level.SpeedTime > 0.8f);
        int t_Count = t_System.particleCount;
        Play.Run(30);
        // Once SpeedTime is past 0.8, the next 30 frames add 8 to 11 particles and the wind plays
        // at full volume.
        Assert.InRange(t_System.particleCount - t_Count, 8, 11);
        Assert.Equal(1, t_Wind.volume);
    }

    [Fact]
    public void TheCameraMovesFromTheNearToTheFarTargetWithSpeed()
    {
        LevelController t_Level = Play.Game();
        // Two frames after loading, the camera sits exactly on the near target; 180 frames of
        // top-speed steps bring it within 0.1 of the far target.
        Play.Frames(2);
        Assert.Equal(t_Level.m_MinTarget.transform.position, t_Level.m_Camera.transform.position);
        Play.Run(180);
        Assert.True((t_Level.m_Camera.transform.position - t_Level.m_MaxTarget.transform.position).magnitude < 0.1f);
    }
}

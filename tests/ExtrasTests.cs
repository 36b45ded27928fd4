/*
 * Tests game extras running on the stub engine: the mute toggles on the in-game UI, sharing a
 * score and posting a screenshot, swipe controls, and a shadow effect that edits UI vertices. Most
 * tests start a game with Play.Game, advance it with Play.Frames or Play.Run, and check the text
 * that Play.Output returns for a block. The mute test relies on the stub AudioSource printing a
 * "sound:" line only when it is unmuted and its volume is above zero. The Swipe helper spreads the
 * press, the move and the release over three separate frames.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class ExtrasTests
{
    [Fact]
    public void TheTogglesMuteTheSoundEffectsAndTheMusicApart()
    {
        Play.Game();
        Play.Frames(1, KeyCode.A);
        UI_InGame t_UI = Object.FindObjectOfType<UI_InGame>();
        t_UI.ToggleMuteSFX();
        Assert.DoesNotContain("sound:", Play.Output(() => Play.Frames(1, KeyCode.Space)));
        // Assert.Equal(a_Source != m_Music, mute) requires each source other than m_Music to be
        // muted and m_Music itself to stay unmuted.
        Assert.All(Object.FindObjectsOfType<AudioSource>(), a_Source => Assert.Equal(a_Source != t_UI.m_Music, a_Source.mute));
        t_UI.ToggleMuteSFX();
        Assert.All(Object.FindObjectsOfType<AudioSource>(), a_Source => Assert.False(a_Source.mute));
        t_UI.ToggleMuteMusic();
        Assert.True(t_UI.m_Music.mute);
        t_UI.ToggleMuteMusic();
        Assert.False(t_UI.m_Music.mute);
    }

    [Fact]
    public void LoginAndShareSharesTheScoreAndTheScreenshotIsPostedAfterLogin()
    {
        LevelController t_Level = Play.Game();
        Play.Run(60);
        FacebookMan t_Facebook = Object.FindObjectOfType<FacebookMan>();
        string t_Score = t_Level.Score.ToString();
        string t_Shared = Play.Output(() => { t_Facebook.LoginAndShare(); Play.Frames(1); });
        Assert.Contains("Login successful", t_Shared);
        Assert.Contains("| I scored " + t_Score + " points. Can you beat it? | http://www.studio.example/jumpylegs/logo", t_Shared);
        Assert.Contains("FB event: score_shared", t_Shared);
        Assert.Contains("score=" + t_Score, t_Shared);

        string t_Posted = Play.Output(() => { t_Facebook.StartCoroutine(t_Facebook.TakeScreenshot(1234)); Play.Frames(1); });
        Assert.Matches(@"FB API: POST me/photos \| message=My run \|.*\| image: Screenshot.png, \d+ bytes", t_Posted);
    }

    [Fact]
    public void ADescriptionWithACapitalScoreStillGetsTheScore()
    {
        LevelController t_Level = Play.Game();
        Play.Run(30);
        FacebookMan t_Facebook = Object.FindObjectOfType<FacebookMan>();
        // The assertion below expects this placeholder to be replaced by the level's score.
        t_Facebook.m_sDescription = "Beat {Score}!";
        string t_Shared = Play.Output(() => { t_Facebook.LoginAndShare(); Play.Frames(1); });
        Assert.Contains("| Beat " + t_Level.Score + "! |", t_Shared);
    }

    private static void Swipe(float a_From, float a_To)
    {
        // Screen.height is fixed at 240 in the stub, so Swipe(0.3f, 0.7f) moves from y 72 to y
        // 168, which counts as upward, and the reverse call moves downward.
        Input.SetMouse(true, new Vector3(0, a_From * Screen.height, 0));
        Play.Frames(1);
        Input.SetMouse(true, new Vector3(0, a_To * Screen.height, 0));
        Play.Frames(1);
        Input.SetMouse(false, new Vector3(0, a_To * Screen.height, 0));
        Play.Frames(1);
    }

    [Fact]
    public void ASwipeUpJumpsAndASwipeDownSlides()
    {
        LevelController t_Level = Play.Game();
        Play.Frames(1, KeyCode.A);
        Swipe(0.3f, 0.7f);
        Assert.Equal(1, t_Level.m_Jumps);
        Play.Frames(95);
        Swipe(0.7f, 0.3f);
        Assert.Equal(1, t_Level.m_Slides);
        Assert.Equal(eAction.Sliding, t_Level.m_Action);
    }

    private class OffsetShadow : ModifiedShadow
    {
        public override void ModifyVertices(List<UIVertex> a_Verts)
        {
            // The offset of 2 and -1 moves the test vertex at (1,1,0) to (3,0,0), as the test
            // checks.
            ApplyShadow(a_Verts, new Color32(0, 0, 0, 200), 0, a_Verts.Count, 2, -1);
        }
    }

    [Fact]
    public void TheShadowCopiesAreOffsetAndFadedAheadOfTheUntouchedOnes()
    {
        OffsetShadow t_Shadow = new GameObject("Label").AddComponent<OffsetShadow>();
        UIVertex t_Vertex = new UIVertex { position = new Vector3(1, 1, 0), color = new Color32(255, 255, 255, 255) };
        VertexHelper t_Helper = new VertexHelper();
        t_Helper.AddUIVertexTriangleStream(new List<UIVertex> { t_Vertex, t_Vertex, t_Vertex });
        t_Shadow.ModifyMesh(t_Helper);

        List<UIVertex> t_Result = new List<UIVertex>();
        t_Helper.GetUIVertexStream(t_Result);
        // Three original vertices plus one shadow copy of each gives six: the copies come first at
        // indices 0 to 2, and the originals follow unchanged at 3 to 5.
        Assert.Equal(6, t_Result.Count);
        for (int i = 0; i < 3; ++i)
        {
            Assert.Equal(new Vector3(3, 0, 0), t_Result[i].position);
            Assert.Equal(new Color32(0, 0, 0, 25), t_Result[i].color);
            Assert.Equal(t_Vertex, t_Result[i + 3]);
        }
    }
}

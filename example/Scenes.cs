/*
 * Builds the Menu and Game scenes in code as the engine's scene builders. The engine runs a
 * builder in Frame after destroying the previous scene's objects. Each builder creates root
 * objects, adds the game's components and assigns their public fields directly, so the fields are
 * in place before the next frame sends Awake and Start. The engine skips inactive objects when it
 * sends messages, so behaviours placed under a Prefabs root never run there. Make, Hidden, Label,
 * Piece and Bones are the shared helpers that assemble the hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The two scenes, built from the game's components and wired as the editor would; the art is
/// blank, and prefabs sit under an inactive "Prefabs" object.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Registration order sets the build indices: Menu is 0 and Game is 1.
        Engine.AddScene("Menu", BuildMenu);
        Engine.AddScene("Game", BuildGame);
    }

    private static GameObject Make(string a_Name, GameObject a_Parent, float a_X = 0, float a_Y = 0, float a_Z = 0)
    {
        GameObject t_Object = new GameObject(a_Name);
        // The parent is set before localPosition, so the coordinates are relative to the parent; a
        // null parent leaves a root object.
        if (a_Parent != null) { t_Object.transform.parent = a_Parent.transform; }
        t_Object.transform.localPosition = new Vector3(a_X, a_Y, a_Z);
        return t_Object;
    }

    private static GameObject Hidden(GameObject a_Object)
    {
        // Returns the same object so a call can wrap Make inline while its result is stored.
        a_Object.SetActive(false);
        return a_Object;
    }

    private static Text Label(string a_Name, GameObject a_Parent, string a_Text)
    {
        Text t_Text = Make(a_Name, a_Parent).AddComponent<Text>();
        t_Text.text = a_Text;
        return t_Text;
    }

    public static void BuildMenu()
    {
        GameObject t_Canvas = Make("Canvas", null);
        Menu_Credits t_Credits = t_Canvas.AddComponent<Menu_Credits>();
        // Menu_Credits gets its three panels as fields; only MainUI starts active.
        t_Credits.m_MainUI = Make("MainUI", t_Canvas);
        t_Credits.m_CreditsUI = Hidden(Make("CreditsUI", t_Canvas));
        Label("Credits", t_Credits.m_CreditsUI, "Made by the team");
        t_Credits.m_ControlsUI = Hidden(Make("ControlsUI", t_Canvas));
        Label("Controls", t_Credits.m_ControlsUI, "A/D run, W jump, S slide, P pause");

        GameObject t_Name = Make("NameField", t_Credits.m_MainUI);
        // This is the only InputField in the menu, so the host's type command writes into it, and
        // Menu_NameSaver sits on the same object.
        t_Name.AddComponent<InputField>();
        t_Name.AddComponent<Menu_NameSaver>();
        // The play button carries a UI_InGame with none of its fields assigned; it is the only one
        // in the menu, so a click command aimed at UI_InGame lands here.
        Make("PlayButton", t_Credits.m_MainUI).AddComponent<UI_InGame>();

        UI_HighScore t_Table = Make("UI_HighScore", t_Credits.m_MainUI).AddComponent<UI_HighScore>();
        t_Table.m_Retreiving = Label("Retrieving", t_Table.gameObject, "Retrieving...");
        t_Table.m_HighScores = Make("List", t_Table.gameObject);
        t_Table.m_Container = Make("Container", t_Table.m_HighScores);
        t_Table.m_ColourOne = new Color(0.9f, 0.9f, 0.9f);
        t_Table.m_ColourTwo = new Color(0.6f, 0.6f, 0.6f);

        // The row template is built under its own inactive Prefabs root, so its components receive
        // no engine messages.
        GameObject t_Row = Make("Row", Hidden(Make("Prefabs", null)));
        // Besides its RectTransform the row has an Image and three Text children, and the table's
        // fields point into them.
        t_Row.AddComponent<RectTransform>();
        t_Table.m_TemplateObj = t_Row;
        t_Table.m_Background = t_Row.AddComponent<Image>();
        t_Table.m_Rank = Label("Rank", t_Row, "");
        t_Table.m_NameBox = Label("Name", t_Row, "");
        t_Table.m_Score = Label("Score", t_Row, "");
    }

    public static void BuildGame()
    {
        GameObject t_Prefabs = Hidden(Make("Prefabs", null));
        GameObject t_Level = Make("LevelController", null);
        LevelController t_Control = t_Level.AddComponent<LevelController>();
        // The AudioSource sits on the same object as LevelController.
        t_Level.AddComponent<AudioSource>();

        GameObject t_Canvas = Make("Canvas", null);
        UI_InGame t_InGame = t_Canvas.AddComponent<UI_InGame>();
        t_InGame.m_GameUI = Make("GameUI", t_Canvas);
        t_InGame.m_PauseUI = Hidden(Make("PauseUI", t_Canvas));
        Label("Paused", t_InGame.m_PauseUI, "Paused");
        // Each control indicator has an active and an inactive variant, and all eight start active
        // under GameUI.
        t_Control.m_LeftFootUI = Make("LeftFoot", t_InGame.m_GameUI);
        t_Control.m_LeftFootUIInactive = Make("LeftFootInactive", t_InGame.m_GameUI);
        t_Control.m_RightFootUI = Make("RightFoot", t_InGame.m_GameUI);
        t_Control.m_RightFootUIInactive = Make("RightFootInactive", t_InGame.m_GameUI);
        t_Control.m_JumpUI = Make("Jump", t_InGame.m_GameUI);
        t_Control.m_JumpUIInactive = Make("JumpInactive", t_InGame.m_GameUI);
        t_Control.m_SlideUI = Make("Slide", t_InGame.m_GameUI);
        t_Control.m_SlideUIInactive = Make("SlideInactive", t_InGame.m_GameUI);
        t_Control.m_Score = Label("Score", t_InGame.m_GameUI, "0");
        // GameOver starts hidden and holds the final score and rank labels.
        t_Control.m_GameOver = Hidden(Make("GameOver", t_Canvas));
        t_Control.m_GameOverScore = Label("FinalScore", t_Control.m_GameOver, "");
        t_Control.m_GlobalRank = Label("Rank", t_Control.m_GameOver, "");
        t_InGame.m_Music = Make("Music", null).AddComponent<AudioSource>();

        // The camera starts exactly at CameraNear, while CameraFar sits 4 further back on x and 2
        // higher; the targets pitch down 10 and 25 degrees, and both turn 90 degrees about y.
        t_Control.m_Camera = Make("Main Camera", null, -6, 3, 0);
        t_Control.m_MinTarget = Make("CameraNear", null, -6, 3, 0);
        t_Control.m_MinTarget.transform.rotation = Quaternion.Euler(10, 90, 0);
        t_Control.m_MaxTarget = Make("CameraFar", null, -10, 5, 0);
        t_Control.m_MaxTarget.transform.rotation = Quaternion.Euler(25, 90, 0);

        t_Control.m_HighScoreFlag = Make("Flag", t_Prefabs);
        t_Control.m_HighScorePassParticle = Make("FlagParticle", t_Prefabs);
        t_Control.m_HighScorePassParticle.AddComponent<ParticleSystem>();

        // Three biomes, each with its own start, end, segment and hurdle objects under the shared
        // Prefabs root.
        t_Control.m_Biomes = new List<cBiome> { Biome(t_Prefabs, "Meadow", "Fence"), Biome(t_Prefabs, "Forest", "Log"), Biome(t_Prefabs, "Desert", "Cactus") };

        GameObject t_Player = Make("Player", null);
        t_Player.tag = "Player";
        // A centre at y 1 and a height of 2 make the box span from the player's origin at y 0 up
        // to y 2, 0.6 wide on x and z.
        BoxCollider t_Body = t_Player.AddComponent<BoxCollider>();
        t_Body.center = new Vector3(0, 1, 0);
        t_Body.size = new Vector3(0.6f, 2, 0.6f);
        t_Control.m_Animator = t_Player.AddComponent<Animator>();
        Bones(t_Player);
        t_Control.m_Player = t_Player;
        // Bones gives the ragdoll the same bone names and offsets as the player, and its root gets
        // a Rigidbody.
        t_Control.m_Ragdoll = Make("Ragdoll", t_Prefabs);
        t_Control.m_Ragdoll.AddComponent<Rigidbody>();
        Bones(t_Control.m_Ragdoll);
        t_Control.m_Jump = new List<AudioClip> { new AudioClip { name = "Jump1" }, new AudioClip { name = "Jump2" } };

        // Parented to the camera, so the speed lines move with it.
        GameObject t_Lines = Make("SpeedLines", t_Control.m_Camera);
        t_Lines.AddComponent<ParticleSystem>();
        t_Lines.AddComponent<ParticleSystemRenderer>();
        t_Lines.AddComponent<AudioSource>();
        t_Lines.AddComponent<SpeedParticleController>().m_LevelController = t_Control;

        FacebookMan t_Facebook = Make("FacebookMan", null).AddComponent<FacebookMan>();
        t_Facebook.m_sTitle = "My run";
        t_Facebook.m_sDescription = "I scored {score} points. Can you beat it?";
        t_Facebook.m_iLength = 4;
        Make("SwipeInput", null).AddComponent<SwipeInput>();
    }

    private static void Bones(GameObject a_Root)
    {
        // The hips sit 1 above the root, so the head ends at 1.7 and the legs at 0.5, offset 0.2
        // to either side on z.
        GameObject t_Hips = Make("Hips", a_Root, 0, 1, 0);
        Make("Head", t_Hips, 0, 0.7f, 0);
        Make("LeftLeg", t_Hips, 0, -0.5f, -0.2f);
        Make("RightLeg", t_Hips, 0, -0.5f, 0.2f);
    }

    /// <summary>
    /// A flat piece whose blank mesh spans a_Width along x.
    /// </summary>
    private static GameObject Piece(GameObject a_Parent, string a_Name, float a_Width)
    {
        GameObject t_Piece = Make(a_Name, a_Parent);
        Mesh t_Mesh = new Mesh();
        // Four corners at y 0, from -a_Width/2 to a_Width/2 on x and from -2 to 2 on z, so a width
        // of 10 spans x from -5 to 5; no triangles are set.
        t_Mesh.vertices = new[] { new Vector3(-a_Width / 2, 0, -2), new Vector3(a_Width / 2, 0, -2), new Vector3(-a_Width / 2, 0, 2), new Vector3(a_Width / 2, 0, 2) };
        t_Piece.AddComponent<MeshFilter>().sharedMesh = t_Mesh;
        return t_Piece;
    }

    private static cBiome Biome(GameObject a_Prefabs, string a_Name, string a_Hurdle)
    {
        cBiome t_Biome = new cBiome();
        t_Biome.m_Name = a_Name;
        // All three biomes share these span limits of 60 and 120.
        t_Biome.m_MinimumSpan = 60;
        t_Biome.m_MaximumSpan = 120;
        t_Biome.m_StartObject = Piece(a_Prefabs, a_Name + "Start", 4);
        t_Biome.m_EndObject = Piece(a_Prefabs, a_Name + "End", 4);
        // The B segment is 8 wide, but it owns an Overhang child 40 wide that carries IgnoreVerts.
        GameObject t_Wide = Piece(a_Prefabs, a_Name + "B", 8);
        Piece(t_Wide, "Overhang", 40).AddComponent<IgnoreVerts>();
        t_Biome.m_Segments = new List<GameObject> { Piece(a_Prefabs, a_Name + "A", 10), t_Wide };

        GameObject t_Hurdle = Make(a_Hurdle, a_Prefabs);
        Hurdle t_Data = t_Hurdle.AddComponent<Hurdle>();
        t_Data.m_Name = a_Hurdle;
        t_Data.m_LeadingGap = 2;
        t_Data.m_TrailingGap = 2;
        // The trigger sits 0.7 below the hurdle's origin; with a height of 0.6 it spans from 1.0
        // to 0.4 below it, 0.3 thick on x and 2 deep on z.
        GameObject t_Trigger = Make("Trigger", t_Hurdle, 0, -0.7f, 0);
        BoxCollider t_Box = t_Trigger.AddComponent<BoxCollider>();
        t_Box.isTrigger = true;
        t_Box.size = new Vector3(0.3f, 0.6f, 2);
        // The player's box is not a trigger, so this trigger box is what makes the engine send
        // OnTriggerEnter to HurdleDeath, and only in the frame the two boxes begin to overlap; in
        // Unity the Rigidbody is also needed, because the player has none.
        t_Trigger.AddComponent<Rigidbody>();
        t_Trigger.AddComponent<HurdleDeath>();
        t_Biome.m_Hurdles = new List<GameObject> { t_Hurdle };
        return t_Biome;
    }
}

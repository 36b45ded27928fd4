/*
 * Connects the game to the Facebook SDK: it initialises the SDK on Awake, logs the player in, and
 * shares the current LevelController score either as a link or as an uploaded screenshot.
 * LoginAndShare only raises the m_bShare flag and starts login. The share itself runs later from
 * Update or OnHide, once FB.IsLoggedIn is true. ShareScore clears the flag and stores the score,
 * which ShareCallback then reports as an app event.
 */
using UnityEngine;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;

public class FacebookMan : MonoBehaviour {

    /// <summary>
    /// Used unchanged as the link title, but as the screenshot message after InsertScore fills in
    /// the score.
    /// </summary>
    [TextArea] public string  m_sTitle;
    /// <summary>
    /// Link description after score substitution; sent unchanged as the screenshot description.
    /// </summary>
    [TextArea] public string  m_sDescription;

    /// <summary>
    /// Number of logo images to pick from; ShareScore appends an index from 0 to m_iLength - 1 to
    /// the image URL.
    /// </summary>
    public int  m_iLength;

    /// <summary>
    /// Pending share request: set by LoginAndShare and cleared by ShareScore, so each request
    /// shares once.
    /// </summary>
    private bool    m_bShare;
    /// <summary>
    /// Score captured at share time so that ShareCallback can report it.
    /// </summary>
    private int     m_iScore;

    private void Awake()
    {
        // Init runs only once; on later loads the SDK is already set up, so only an app activation
        // is recorded.
        if(!FB.IsInitialized)
            FB.Init(InitCallback,OnHide);
        else
            FB.ActivateApp();    
    }

    void Update()
    {
        // Polled each frame, so a share requested before login completes goes out on the first
        // frame after login succeeds.
        if (FB.IsLoggedIn && m_bShare)
            ShareScore();
    }

    public void LoginAndShare()
    {
        m_bShare = true;
        var perms = new List<string>(){"public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }

    public void ShareScore()
    {
        // Seconds since the Unix epoch seed the generator, so calls made within the same second
        // pick the same logo.
        TimeSpan l_Span = DateTime.UtcNow - new DateTime(1970, 1, 1);
        int l_UTC = (int)l_Span.TotalSeconds;

        System.Random l_Random = new System.Random(l_UTC);
        // Example: with m_iLength 3 the index is 0, 1 or 2, giving logo0.png to logo2.png.
        int l_Index = l_Random.Next(0, m_iLength);

        // Cleared before sharing so that Update and OnHide do not start a second share while this
        // one is in progress.
        m_bShare = false;
        // Expects a LevelController in the scene; its Score is also kept for the analytics event.
        m_iScore = FindObjectOfType<LevelController>().Score;
        FB.ShareLink(new Uri("http://social.example/jumpylegs"),
                     m_sTitle,
                     InsertScore(m_sDescription, m_iScore),
                     new Uri("http://www.studio.example/jumpylegs/logo" + l_Index.ToString() + ".png"),
                     ShareCallback);

    }

    public IEnumerator TakeScreenshot(int a_score)
    {
        // Runs as a coroutine and waits frame by frame until login completes.
        while(!FB.IsLoggedIn)
            yield return null;

        // Screen pixels can only be read once the frame has finished rendering.
        yield return new WaitForEndOfFrame();

        var width = Screen.width;
        var height = Screen.height;
        var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // Read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        byte[] screenshot = tex.EncodeToPNG();
        // The PNG bytes are already encoded, so the texture is no longer needed.
        Destroy(tex);

        var wwwForm = new WWWForm();
        string l_Message = InsertScore(m_sTitle, a_score);
        wwwForm.AddField("message", l_Message);
        wwwForm.AddField("description", m_sDescription);
        wwwForm.AddBinaryData("image", screenshot, "Screenshot.png");
        // Uploads the photo to the logged-in user's profile; the result is only logged.
        FB.API("me/photos", HttpMethod.POST, APICallback, wwwForm);
    }

    /// <summary>
    /// Both the search and the replace ignore case, so "{Score}" is replaced too.
    /// </summary>
    private string InsertScore(string a_message, int a_score)
    {
        if (a_message.IndexOf("{score}", StringComparison.OrdinalIgnoreCase) >= 0)
            return a_message.Replace("{score}", a_score.ToString(), StringComparison.OrdinalIgnoreCase);

        return a_message;
    }

    private void OnHide(bool a_shown)
    {
        // When the game is shown again, a pending share is resumed if the player is logged in.
        if (a_shown && FB.IsLoggedIn && m_bShare)
            ShareScore();   
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
            FB.ActivateApp();
        else
            Debug.Log("FACEBOOK IS FUCKED M8");

        // Logged whether or not initialisation succeeded.
        FB.LogAppEvent("fb_mobile_activate_app");
    }


    private void ShareCallback(IShareResult result)
    {
        bool l_Analytics = false;

        // A cancel or an error only logs; both success branches go on to log the score_shared
        // event.
        if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
        {
            Debug.Log("ShareLink Error: " + result.Error);
        }
        else if (!String.IsNullOrEmpty(result.PostId))
        {
            // Print post identifier of the shared content
            Debug.Log(result.PostId);
            l_Analytics = true;
        }
        else
        {
            Debug.Log("ShareLink success!");
            l_Analytics = true;
        }

        if (l_Analytics)
        {
            var parameters = new Dictionary<string, object>();
            parameters[AppEventParameterName.ContentID] = "Score Shared";
            parameters[AppEventParameterName.Description] = "Player shared a score";
            parameters["score"] = m_iScore;

            FB.LogAppEvent("score_shared", null, parameters);
        }
    }


    private void AuthCallback(ILoginResult result)
    {
        // Checks the SDK's login state rather than the result object.
        if (FB.IsLoggedIn)
        {
            // AccessToken class will have session details
            var aToken = AccessToken.CurrentAccessToken;
            // Print current access token's User ID
            Debug.Log("Login successful: " + aToken.UserId);
            // Print current access token's granted permissions
            foreach (string perm in aToken.Permissions)
            {
                Debug.Log(perm);
            }
        }
        else
        {
            Debug.Log("User cancelled login");
        }
    }


    private void APICallback(IGraphResult a_result)
    {
        Debug.Log(a_result);
    }
}

/*
 * Checks score submission and the high-score table against a one-shot local HTTP server. Listen
 * routes HttpClient's default proxy to a loopback listener, which hands back the raw request text
 * and replies with a fixed body, while Until pumps engine frames until the game reacts. Each test
 * then repeats with Listen(null), which leaves the proxy on a port with nothing listening, and
 * expects "Unable to Connect".
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class OnlineTests
{
    /// <summary>
    /// Points the proxy at a loopback port that answers one request with a_Reply, and hands back
    /// the request; with no reply, nothing listens there.
    /// </summary>
    private static Task<string> Listen(string a_Reply)
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        TcpListener t_Listener = new TcpListener(IPAddress.Loopback, 0);
        t_Listener.Start();
        // DefaultProxy is global, so requests made through HttpClient without their own proxy go
        // to this listener until the next Listen call.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)t_Listener.LocalEndpoint).Port);
        if (a_Reply == null)
        {
            // With the listener stopped, connections to the port fail.
            t_Listener.Stop();
            return null;
        }
        // The accept runs on a background thread so the test thread can keep pumping engine
        // frames.
        return Task.Run(() =>
        {
            using (TcpClient t_Client = t_Listener.AcceptTcpClient())
            {
                NetworkStream t_Stream = t_Client.GetStream();
                byte[] t_Buffer = new byte[65536];
                string t_Request = string.Empty;
                int t_Split;
                // Reading goes on until the blank line after the headers and a body of
                // Content-Length bytes; a missing header parses "0" + "" as 0, and
                // "Content-Length: 42" parses "042" as 42.
                while ((t_Split = t_Request.IndexOf("\r\n\r\n")) < 0
                    || t_Request.Length - t_Split - 4 < int.Parse("0" + Regex.Match(t_Request, @"Content-Length: (\d+)").Groups[1].Value))
                {
                    t_Request += Encoding.ASCII.GetString(t_Buffer, 0, t_Stream.Read(t_Buffer));
                }
                // Reply bytes equal reply characters in ASCII, and Connection: close ends the
                // exchange after one response.
                t_Stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + a_Reply.Length + "\r\nConnection: close\r\n\r\n" + a_Reply));
                t_Listener.Stop();
                return t_Request;
            }
        });
    }

    private static void Until(Func<bool> a_Done)
    {
        // The wait is at most 500 frames with a 10 ms sleep each, and it ends silently, so a
        // timeout shows up as a failed assertion afterwards.
        for (int i = 0; i < 500 && !a_Done(); ++i)
        {
            Engine.Frame();
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void TheSubmissionCarriesTheRunWithItsHashesAndTheRankIsShown()
    {
        PlayerPrefs.SetString("username", "Ann");
        // The first |-separated field of the reply is expected on screen as the global rank.
        Task<string> t_Request = Listen("7|2026-12-13 10:00:00");
        LevelController t_Level = Play.Game(true);
        for (int i = 0; i < 300 && t_Level.m_Action != eAction.Dead; ++i) { Play.Run(1); }
        Until(() => t_Level.m_GlobalRank.text != string.Empty);
        Assert.Equal("7", t_Level.m_GlobalRank.text);

        string t_Text = t_Request.Result;
        // A request sent through a proxy carries the absolute URL on its request line.
        Assert.StartsWith("POST http://scores.example/jumpylegs/submitscore.php", t_Text);
        // The body after the blank line is parsed as a URL-encoded form.
        NameValueCollection t_Form = HttpUtility.ParseQueryString(t_Text.Substring(t_Text.IndexOf("\r\n\r\n") + 4));
        Assert.Equal("Ann", t_Form["username"]);
        string[] t_Fields = { "score", "distance", "hurdles", "jumps", "slides", "timespent", "biome", "obstacle" };
        string[] t_Values = { t_Level.Score.ToString(), ((int)t_Level.m_DistanceTraveled).ToString(), t_Level.m_HurdlesJumped.ToString(),
            t_Level.m_Jumps.ToString(), t_Level.m_Slides.ToString(), ((int)t_Level.m_TimeSpent).ToString(), "Meadow", "Fence" };
        string[] t_Prefixes = { "1l", "2k", "3j", "4i", "5h", "6g", "7f", "8e" };
        // Each value is signed with HMAC-SHA256 after its field's prefix from the same index is
        // prepended, then Base64-encoded into the field's "Hash" entry.
        using (HMACSHA256 t_Hmac = new HMACSHA256(Encoding.ASCII.GetBytes("HMAC_KEY_PLACEHOLDER")))
        {
            for (int i = 0; i < t_Fields.Length; ++i)
            {
                Assert.Equal(t_Values[i], t_Form[t_Fields[i]]);
                Assert.Equal(Convert.ToBase64String(t_Hmac.ComputeHash(Encoding.ASCII.GetBytes(t_Prefixes[i] + t_Values[i]))), t_Form[t_Fields[i] + "Hash"]);
            }
        }

        Listen(null);
        t_Level = Play.Game();
        Play.Frames(1);
        // TriggerStop ends the run without a hurdle, which still triggers a submission.
        t_Level.TriggerStop();
        Until(() => t_Level.m_GlobalRank.text != string.Empty);
        Assert.Equal("Unable to Connect", t_Level.m_GlobalRank.text);
    }

    [Fact]
    public void TheTableFillsInAlternatingColoursHighestFirst()
    {
        Task<string> t_Request = Listen("1,500,Ann|2,900,Bob|3,700,Cid");
        Play.Load("Menu");
        UI_HighScore t_Table = Object.FindObjectOfType<UI_HighScore>();
        // While the reply is pending, the retrieving text shows and the table stays hidden.
        t_Table.Activate();
        Assert.True(t_Table.m_Retreiving.gameObject.activeSelf);
        Assert.False(t_Table.m_HighScores.activeSelf);
        Until(() => t_Table.m_HighScores.activeSelf);
        Assert.StartsWith("GET http://scores.example/game/gethighscores.php", t_Request.Result);
        Assert.False(t_Table.m_Retreiving.gameObject.activeSelf);

        Transform[] t_Rows = Enumerable.Range(0, t_Table.m_Container.transform.childCount).Select(t_Table.m_Container.transform.GetChild).ToArray();
        // The rows carry scores 500, 900 and 700 and come out sorted 900, 700, 500, with the name
        // in each row's second Text.
        Assert.Equal(new[] { "Bob", "Cid", "Ann" }, t_Rows.Select(a_Row => a_Row.GetComponentsInChildren<Text>()[1].text));
        Assert.Equal(new[] { t_Table.m_ColourTwo, t_Table.m_ColourOne, t_Table.m_ColourOne }, t_Rows.Select(a_Row => a_Row.GetComponent<Image>().color));

        Listen(null);
        Play.Load("Menu");
        t_Table = Object.FindObjectOfType<UI_HighScore>();
        t_Table.Activate();
        // The wait ends once the placeholder text changes, which here means it has been replaced
        // by the error.
        Until(() => t_Table.m_Retreiving.text != "Retrieving...");
        Assert.Equal("Unable to Connect", t_Table.m_Retreiving.text);
        Assert.False(t_Table.m_HighScores.activeSelf);
    }
}

// Stand-in for the Facebook SDK for Unity: a local sign-in that writes what it would send to the console.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool a_IsUnityShown);
    public delegate void FacebookDelegate<T>(T a_Result);

    public enum HttpMethod { GET, POST, DELETE }

    public static class AppEventParameterName
    {
        public const string ContentID = "content_id";
        public const string Description = "description";
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    internal class cResult : ILoginResult, IGraphResult, IShareResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string PostId { get; set; }
        public string m_Text = string.Empty;

        public override string ToString() { return m_Text; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }

        public string UserId { get; private set; }
        public List<string> Permissions { get; private set; }

        internal AccessToken(string a_UserId, IEnumerable<string> a_Permissions)
        {
            UserId = a_UserId;
            Permissions = new List<string>(a_Permissions);
            CurrentAccessToken = this;
        }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(InitDelegate a_OnInit, HideUnityDelegate a_OnHide)
        {
            IsInitialized = true;
            // Calls back at once and never calls a_OnHide, which the SDK calls when its dialogs
            // hide or show the game.
            a_OnInit();
        }

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> a_Permissions, FacebookDelegate<ILoginResult> a_Callback)
        {
            // No dialog is shown: the OS user name becomes the user id, every requested permission
            // is granted, and the result has no error and is never cancelled.
            new AccessToken(Environment.UserName, a_Permissions);
            a_Callback(new cResult());
        }

        public static void ShareLink(Uri a_Link, string a_Title, string a_Description, Uri a_Photo, FacebookDelegate<IShareResult> a_Callback)
        {
            Console.WriteLine("FB share: " + a_Link + " | " + a_Title + " | " + a_Description + " | " + a_Photo);
            a_Callback(new cResult());
        }

        public static void API(string a_Path, HttpMethod a_Method, FacebookDelegate<IGraphResult> a_Callback, WWWForm a_Form)
        {
            List<string> t_Parts = new List<string>();
            foreach (KeyValuePair<string, string> t_Field in a_Form.m_Fields) { t_Parts.Add(t_Field.Key + "=" + t_Field.Value); }
            foreach ((string m_Name, byte[] m_Data, string m_File) t_Part in a_Form.m_Binary) { t_Parts.Add(t_Part.m_Name + ": " + t_Part.m_File + ", " + t_Part.m_Data.Length + " bytes"); }
            Console.WriteLine("FB API: " + a_Method + " " + a_Path + " | " + string.Join(" | ", t_Parts));
            a_Callback(new cResult { m_Text = a_Path + " posted" });
        }

        /// <summary>
        /// a_ValueToSum is ignored here, and nothing is sent.
        /// </summary>
        public static void LogAppEvent(string a_Name, float? a_ValueToSum = null, Dictionary<string, object> a_Parameters = null)
        {
            List<string> t_Parts = new List<string>();
            if (a_Parameters != null)
            {
                foreach (KeyValuePair<string, object> t_Pair in a_Parameters) { t_Parts.Add(t_Pair.Key + "=" + t_Pair.Value); }
            }
            Console.WriteLine("FB event: " + a_Name + (t_Parts.Count > 0 ? " | " + string.Join(" | ", t_Parts) : ""));
        }
    }
}

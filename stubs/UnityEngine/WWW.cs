// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient, which takes its proxy from http_proxy.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        internal List<(string m_Name, byte[] m_Data, string m_File)> m_Binary = new List<(string, byte[], string)>();

        public void AddField(string a_Name, string a_Value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(a_Name, a_Value));
        }

        public void AddBinaryData(string a_Name, byte[] a_Data, string a_FileName)
        {
            m_Binary.Add((a_Name, a_Data, a_FileName));
        }

        /// <summary>
        /// URL-encoded, or multipart when the form holds binary data.
        /// </summary>
        internal HttpContent Content()
        {
            if (m_Binary.Count == 0) { return new FormUrlEncodedContent(m_Fields); }
            MultipartFormDataContent t_Parts = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> t_Field in m_Fields) { t_Parts.Add(new StringContent(t_Field.Value), t_Field.Key); }
            foreach ((string m_Name, byte[] m_Data, string m_File) t_Part in m_Binary) { t_Parts.Add(new ByteArrayContent(t_Part.m_Data), t_Part.m_Name, t_Part.m_File); }
            return t_Parts;
        }
    }

    /// <summary>
    /// Sends at once; error is set on a failed connection or a reply outside 2xx.
    /// </summary>
    public class WWW
    {
        private Task m_Request;

        public string text { get; private set; } = string.Empty;
        public string error { get; private set; } = null;

        public bool isDone
        {
            get { return m_Request.IsCompleted; }
        }

        public WWW(string a_Url)
        {
            m_Request = Task.Run(() => Send(a_Client => a_Client.GetAsync(a_Url)));
        }

        public WWW(string a_Url, WWWForm a_Form)
        {
            m_Request = Task.Run(() => Send(a_Client => a_Client.PostAsync(a_Url, a_Form.Content())));
        }

        private async Task Send(Func<HttpClient, Task<HttpResponseMessage>> a_Request)
        {
            try
            {
                using (HttpClient t_Client = new HttpClient())
                using (HttpResponseMessage t_Reply = await a_Request(t_Client))
                {
                    text = await t_Reply.Content.ReadAsStringAsync();
                    if (!t_Reply.IsSuccessStatusCode) { error = (int)t_Reply.StatusCode + " " + t_Reply.ReasonPhrase; }
                }
            }
            catch (Exception t_Error)
            {
                error = t_Error.Message;
            }
        }
    }
}

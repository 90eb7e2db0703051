// Stand-in for the Unity engine (UnityEngine.dll): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Sends a WWWForm's text fields as a real form POST on a worker task and gives up after ten
    /// seconds.
    /// </summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }
    }

    // A real HTTP POST, run off the loop's thread; isDone turns true when it has finished.
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private volatile bool done;
        private string errorValue;
        private string textValue = "";

        public WWW(string url, WWWForm form)
        {
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
            if (form != null)
            {
                fields.AddRange(form.fields);
            }
            Task.Run(() => Post(url, fields));
        }

        public bool isDone
        {
            get { return done; }
        }

        public string error
        {
            get { return errorValue; }
        }

        public string text
        {
            get { return textValue; }
        }

        private async Task Post(string url, List<KeyValuePair<string, string>> fields)
        {
            string failure = null;
            string body = "";
            try
            {
                using (FormUrlEncodedContent content = new FormUrlEncodedContent(fields))
                using (HttpResponseMessage response = await client.PostAsync(url, content))
                {
                    byte[] bytes = await response.Content.ReadAsByteArrayAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        body = Encoding.UTF8.GetString(bytes);
                    }
                    else
                    {
                        string reason = string.IsNullOrEmpty(response.ReasonPhrase) ? response.StatusCode.ToString() : response.ReasonPhrase;
                        failure = (int)response.StatusCode + " " + reason;
                    }
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            errorValue = failure;
            textValue = body;
            done = true;
        }
    }
}

// Stand-in for Unity's WWW and WWWForm: GET, form-urlencoded POST and file:// reads, through HttpClient
// (whose default proxy follows http_proxy: that is how runs reach the stand-in game server).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW
    {
        private readonly string url;
        private readonly Task<(byte[] data, string error)> request;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            request = url.StartsWith("file://") ? Task.FromResult(Read(url.Substring("file://".Length))) : Task.Run(() => Fetch(url, form));
        }

        public bool isDone { get { return request.IsCompleted; } }
        // A fresh copy at every read, as in Unity.
        public byte[] bytes { get { return (byte[])request.Result.data.Clone(); } }
        public string text { get { return Encoding.UTF8.GetString(request.Result.data); } }
        public string error { get { return request.Result.error; } }

        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            // threeD and stream are ignored here, unlike Unity, where they set a 3D clip and
            // streaming.
            return new AudioClip(Path.GetFileName(url), bytes, audioType);
        }

        private static (byte[], string) Read(string path)
        {
            try
            {
                return (File.ReadAllBytes(path), null);
            }
            catch (Exception e)
            {
                return (new byte[0], e.Message);
            }
        }

        private static async Task<(byte[], string)> Fetch(string url, WWWForm form)
        {
            try
            {
                using HttpClient client = new HttpClient();
                using HttpResponseMessage response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                byte[] data = await response.Content.ReadAsByteArrayAsync();
                return (data, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e)
            {
                return (new byte[0], e.Message);
            }
        }
    }
}

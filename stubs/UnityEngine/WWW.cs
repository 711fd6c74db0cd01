// Stands in for Unity (UnityEngine): Unity is not rebuilt here. WWW fetches for real,
// synchronously (http(s):// through HttpClient, file:// from disk); JsonUtility hands on
// to System.Text.Json.
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient s_client = new HttpClient();

        public string text = string.Empty;
        public string error;

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    text = File.ReadAllText(new Uri(url).LocalPath);
                    return;
                }
                HttpResponseMessage response = s_client.GetAsync(url).Result;
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    return;
                }
                text = response.Content.ReadAsStringAsync().Result;
            }
            catch (Exception e)
            {
                error = (e.InnerException ?? e).Message;
            }
        }

        // the fetch is done when the constructor returns
        public bool isDone { get { return true; } }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, s_options);
        }
    }
}

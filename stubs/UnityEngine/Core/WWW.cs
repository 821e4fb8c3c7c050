// Stand-in for Unity's WWW and WWWForm: the form is posted over real HTTP; Engine.Frame waits for it.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        internal readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            files.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
        }

        internal HttpContent Content()
        {
            if (files.Count == 0)
            {
                return new FormUrlEncodedContent(fields);
            }
            var multipart = new MultipartFormDataContent();
            fields.ForEach(f => multipart.Add(new StringContent(f.Value), f.Key));
            files.ForEach(f => multipart.Add(new ByteArrayContent(f.Value), f.Key, f.Key + ".png"));
            return multipart;
        }
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        internal readonly Task task;

        public WWW(string url, WWWForm form)
        {
            task = Post(url, form.Content());
            Engine.requests.Add(this);
        }

        async Task Post(string url, HttpContent content)
        {
            try
            {
                using var response = await client.PostAsync(url, content);
                text = await response.Content.ReadAsStringAsync();
                error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (System.Exception e)
            {
                text = "";
                error = e.Message;
            }
        }

        public string text { get; private set; } = "";
        public string error { get; private set; }

        public bool isDone
        {
            get { return task.IsCompleted; }
        }
    }
}

// Stand-in for UnityEngine's WWW and WWWForm: real HTTP (GET, multipart POST) off the main thread.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly MultipartFormDataContent content = new MultipartFormDataContent();

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            var part = new ByteArrayContent(contents);
            part.Headers.ContentType = new MediaTypeHeaderValue(mimeType);
            part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + fieldName + "\"", FileName = "\"" + fileName + "\"" };
            content.Add(part);
        }
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        Task task;
        byte[] data = Array.Empty<byte>();
        string failure;

        public WWW(string url)
        {
            Send(() => client.GetAsync(url));
        }

        public WWW(string url, WWWForm form)
        {
            Send(() => client.PostAsync(url, form.content));
        }

        void Send(Func<Task<HttpResponseMessage>> request)
        {
            task = Task.Run(async () =>
            {
                try
                {
                    using HttpResponseMessage response = await request();
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
                done = true;
            });
        }

        public string error => done ? failure : null;
        public byte[] bytes => done ? data : Array.Empty<byte>();
        // Game time runs faster than the clock here, so a request is waited for (up to 10 s) at the first look:
        // to the game, the answer comes in the next frame.
        public override bool keepWaiting => !done && !task.Wait(10000);

        public void LoadImageIntoTexture(Texture2D texture) => texture.LoadPng(bytes);
    }
}

// Stand-in for the Unity engine: WWW (a real GET), Texture2D and Sprite.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Starts the request at once in the background. WATERSHOOTY_WWW_BASE (e.g. http://127.0.0.1:5123) replaces
    // the scheme, host and port of every http(s) address; file:// is read from disk. The host lets each request
    // finish before the next frame starts, so a request is done one frame after it was made.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        // No proxy: the only server reached in tests is a local responder.
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(20) };
        private readonly Task task;
        private volatile bool done;
        private byte[] data;
        private string failure;

        public WWW(string url)
        {
            this.url = url;
            task = Task.Run(() => Fetch(url));
            Host.requests.Add(this);
        }

        public string url { get; }
        public bool isDone { get { return done; } }
        // Null on success; the message on failure or for a status outside 2xx (e.g. "404 Not Found").
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return Texture2D.FromImage(bytes); } }
        public override bool keepWaiting { get { return !done; } }

        // Lets go of the downloaded bytes.
        public void Dispose()
        {
            data = null;
        }

        internal void Wait()
        {
            try { task.Wait(); } catch (Exception) { }
        }

        private void Fetch(string address)
        {
            try
            {
                Uri uri = new Uri(address);
                if (uri.IsFile)
                {
                    data = File.ReadAllBytes(uri.LocalPath);
                }
                else
                {
                    string root = Environment.GetEnvironmentVariable("WATERSHOOTY_WWW_BASE");
                    if (!string.IsNullOrEmpty(root) && (uri.Scheme == "http" || uri.Scheme == "https"))
                    {
                        uri = new Uri(root.TrimEnd('/') + uri.PathAndQuery);
                    }
                    using (HttpResponseMessage response = client.GetAsync(uri).GetAwaiter().GetResult())
                    {
                        data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            done = true;
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        internal Texture2D() : this(8, 8) { }

        public int width { get; }
        public int height { get; }

        // Size from a PNG header (width and height at bytes 16..23, big endian); anything else gives the blank
        // 8 x 8 texture that Unity shows for a failed image.
        internal static Texture2D FromImage(byte[] b)
        {
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G')
            {
                return new Texture2D(BigEndian(b, 16), BigEndian(b, 20));
            }
            return new Texture2D();
        }

        private static int BigEndian(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }
    }

    public class Sprite : Object
    {
        internal Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        // In pixels, as in Unity.
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            return s;
        }
    }
}

// Stand-in for Unity's WWW, asset bundles, cache and resources (UnityEngine is not rebuilt here):
// real transfers over http:// and file:// in the background, so frames go on while they run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient sClient = new HttpClient();
        readonly Task<byte[]> mTask;
        readonly string mUrl;
        string mError;

        public WWW(string url) : this(url, null) { }

        /// <summary>With a form, a POST of its fields; without one, a GET.</summary>
        public WWW(string url, WWWForm form)
        {
            mUrl = url;
            mTask = Task.Run(() => Fetch(url, form));
        }

        /// <summary>The engine's cache is not rebuilt: a plain download.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        async Task<byte[]> Fetch(string Url, WWWForm Form)
        {
            try
            {
                Uri Uri = new Uri(Url);
                if (Uri.IsFile) return File.ReadAllBytes(Uri.LocalPath);
                using (HttpResponseMessage Response = Form == null ? await sClient.GetAsync(Uri) : await sClient.PostAsync(Uri, new FormUrlEncodedContent(Form.fields)))
                {
                    if (!Response.IsSuccessStatusCode) { mError = (int)Response.StatusCode + " " + Response.ReasonPhrase; return null; }
                    return await Response.Content.ReadAsByteArrayAsync();
                }
            }
            catch (Exception e)
            {
                mError = e.Message;
                return null;
            }
        }

        public bool isDone { get { return mTask.IsCompleted; } }
        /// <summary>
        /// Zero until the transfer ends, then 1, and still 0 after an error; Unity's WWW reports
        /// the fraction received so far.
        /// </summary>
        public float progress { get { return isDone && mError == null ? 1 : 0; } }
        public string error { get { return isDone ? mError : null; } }
        public byte[] bytes { get { return isDone ? mTask.Result : null; } }
        public string text { get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return Texture2D.FromPng(bytes); } }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            Texture2D Image = texture;
            // Only the size is copied into tex; Unity's WWW also loads the image's pixels into it.
            if (Image != null) { tex.width = Image.width; tex.height = Image.height; }
        }

        /// <summary>A bundle of one asset made from what came (a texture for a PNG), named after the file.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (bytes == null) return null;
                Object Asset = (Object)texture ?? new Object();
                Asset.name = Path.GetFileNameWithoutExtension(new Uri(mUrl).AbsolutePath);
                return new AssetBundle { mainAsset = Asset };
            }
        }

        /// <summary>
        /// Does nothing here, so a running transfer goes on; Unity's Dispose aborts a download in
        /// progress.
        /// </summary>
        public void Dispose() { }
    }

    public class AssetBundle : Object
    {
        public Object mainAsset { get; internal set; }

        public Object Load(string name) { return mainAsset.name == name ? mainAsset : null; }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) mainAsset.DestroyNow();
            DestroyNow();
        }
    }

    public static class Caching
    {
        public static bool enabled { get; set; } = true;
        public static bool ready { get { return true; } }
    }

    public static class Resources
    {
        /// <summary>Resources/&lt;path&gt;.png under the working folder as a texture; null when missing.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string File = Path.Combine(Directory.GetCurrentDirectory(), "Resources", path + ".png");
            if (!System.IO.File.Exists(File)) return null;
            Texture2D Texture = Texture2D.FromPng(System.IO.File.ReadAllBytes(File));
            if (Texture != null) Texture.name = Path.GetFileName(path);
            return Texture as T;
        }

        public static void UnloadAsset(Object assetToUnload) { assetToUnload.DestroyNow(); }
    }
}

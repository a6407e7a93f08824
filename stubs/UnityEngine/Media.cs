// Stand-in for the Unity engine's audio, animation, particles, webcam and WWW. Inert: no sound is
// played, no animation or particle is simulated. An AudioSource only keeps its settings; an Animator
// reports every state as finished and not looping; a ParticleSystem keeps its settings and is never
// alive. What is real: WWW does a real HTTP request on a background task, and WebCamTexture serves the
// picture of a file (WebCamTexture.imageFile, set by the player loop's `camera FILE` command).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
    }

    public sealed class AudioSource : Behaviour
    {
        float m_Volume = 1f, m_Pitch = 1f;

        public AudioClip clip { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;
        public int priority { get; set; } = 128;
        public float time { get; set; }

        public void Play() { }
        public void Stop() { time = 0f; }
        public void Pause() { }
        public void UnPause() { }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get { return 1f; } }
        public bool loop { get { return false; } }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

        public void SetTrigger(string name) { }
        public void SetFloat(string name, float value) { }
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }
    }

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

    public sealed class ParticleSystem : Component
    {
        public float playbackSpeed { get; set; } = 1f;
        public ParticleSystemSimulationSpace simulationSpace { get; set; }

        public void Play(bool withChildren = true) { }
        public void Stop(bool withChildren = true) { }
        public void Clear(bool withChildren = true) { }
        public bool IsAlive(bool withChildren = true) { return false; }
    }

    public struct WebCamDevice
    {
        string m_Name;
        bool m_FrontFacing;

        internal WebCamDevice(string name, bool frontFacing) { m_Name = name; m_FrontFacing = frontFacing; }

        public string name { get { return m_Name; } }
        public bool isFrontFacing { get { return m_FrontFacing; } }
    }

    // The one (back-facing) camera sees the picture in imageFile.
    public sealed class WebCamTexture : Texture
    {
        static string sImageFile;
        static bool sDirty;
        static int sWidth, sHeight;
        static Color32[] sPixels;
        [NonSerialized] bool mPlaying;

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) { }

        // Setting it (even to the same path) re-reads the file at the next use; null means no picture.
        public static string imageFile { get { return sImageFile; } set { sImageFile = value; sDirty = true; } }

        static Color32[] Image
        {
            get
            {
                if (sDirty)
                {
                    sDirty = false;
                    sPixels = null;
                    if (!string.IsNullOrEmpty(sImageFile))
                    {
                        try { sPixels = ImageConversion.Decode(File.ReadAllBytes(sImageFile), out sWidth, out sHeight); }
                        catch (Exception e) { Debug.LogError("WebCamTexture: cannot read " + sImageFile + ": " + e.Message); }
                    }
                }
                return sPixels;
            }
        }

        public static WebCamDevice[] devices { get { return new[] { new WebCamDevice("Back Camera", false) }; } }

        public bool didUpdateThisFrame { get { return mPlaying && Image != null; } }
        public int videoRotationAngle { get { return 0; } }
        public bool videoVerticallyMirrored { get { return false; } }
        public override int width { get { return Image != null ? sWidth : 16; } set { } }
        public override int height { get { return Image != null ? sHeight : 16; } set { } }

        public void Play() { mPlaying = true; }
        public void Stop() { mPlaying = false; }
        public Color32[] GetPixels32(Color32[] colors)
        {
            Color32[] img = Image;
            int n = width * height;
            if (colors == null || colors.Length < n) colors = new Color32[n];
            if (img != null) Array.Copy(img, colors, Math.Min(n, img.Length));
            else Array.Clear(colors, 0, n);
            return colors;
        }
    }

    // A real HTTP request, started at construction: a POST of postData when it is given, else a GET.
    // While one is in flight the player loop's frames take their real time, as on the device.
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        internal static int sPending;
        volatile bool mDone;
        byte[] mBytes = new byte[0];
        string mError;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Dictionary<string, string> h = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
            Interlocked.Increment(ref sPending);
            Task.Run(() => Send(url, postData, h));
        }

        // A failed request leaves the body empty; it, or an answer with an error status, sets error.
        async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                using (HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url))
                {
                    string contentType = "application/x-www-form-urlencoded";
                    List<KeyValuePair<string, string>> contentHeaders = new List<KeyValuePair<string, string>>();
                    foreach (var kv in headers)
                    {
                        if (string.Equals(kv.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = kv.Value;
                        else if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value)) contentHeaders.Add(kv);
                    }
                    if (postData != null)
                    {
                        req.Content = new ByteArrayContent(postData);
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                        foreach (var kv in contentHeaders) req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                    }
                    using (HttpResponseMessage resp = await sClient.SendAsync(req).ConfigureAwait(false))
                    {
                        mBytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!resp.IsSuccessStatusCode) mError = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) { mError = e.Message; }
            finally { mDone = true; Interlocked.Decrement(ref sPending); }
        }

        public override bool keepWaiting { get { return !mDone; } }
        public byte[] bytes { get { return mDone ? mBytes : new byte[0]; } }
        public string error { get { return mDone ? mError : null; } }
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
    }
}

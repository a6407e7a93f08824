// Stand-in for the Unity engine's audio, animation, particles, webcam and WWW. Inert: no sound is
// played, no animation or particle is simulated. An AudioSource only keeps its settings and its
// playing/paused flags; an Animator keeps its parameters and reports every state as finished and not
// looping; a ParticleSystem keeps its settings and is never alive. What is real: WWW does a real HTTP
// request on a background task, and WebCamTexture serves the picture of a file (WebCamTexture.imageFile,
// set by the player loop's `camera FILE` command) or pixels handed in with WebCamTexture.SetImage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [NonSerialized] bool mPlaying, mPaused;
        float m_Volume = 1f, m_Pitch = 1f;

        public AudioClip clip { get; set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool mute { get; set; }
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float time { get; set; }
        public bool isPlaying { get { return mPlaying && !mPaused; } }

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { mPlaying = false; mPaused = false; }

        public void Play() { mPlaying = true; mPaused = false; }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { mPlaying = true; }
        public void Stop() { mPlaying = false; mPaused = false; time = 0f; }
        public void Pause() { if (mPlaying) mPaused = true; }
        public void UnPause() { mPaused = false; }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public struct AnimatorStateInfo
    {
        int m_FullPath, m_Name;
        float m_NormalizedTime, m_Speed;
        bool m_Loop;

        internal AnimatorStateInfo(int fullPath, int shortName, float speed)
        {
            m_FullPath = fullPath;
            m_Name = shortName;
            m_NormalizedTime = 1f;
            m_Speed = speed;
            m_Loop = false;
        }

        public float normalizedTime { get { return m_NormalizedTime; } }
        public bool loop { get { return m_Loop; } }
        public float length { get { return 0f; } }
        public float speed { get { return m_Speed; } }
        public float speedMultiplier { get { return 1f; } }
        public int fullPathHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_Name; } }
        public int nameHash { get { return m_FullPath; } }
        public int tagHash { get { return 0; } }
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_FullPath || h == m_Name; }
        public bool IsTag(string tag) { return false; }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<int, object> mParams = new Dictionary<int, object>();
        [NonSerialized] int mState, mFullPath;

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public bool isInitialized { get { return true; } }
        public int layerCount { get { return 1; } }

        public static int StringToHash(string name)
        {
            byte[] b = Encoding.UTF8.GetBytes(name ?? "");
            return (int)ImageConversion.Crc32(b, 0, b.Length);
        }

        T Get<T>(int id) { return mParams.TryGetValue(id, out object v) && v is T t ? t : default(T); }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { mParams[id] = true; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { mParams[id] = false; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { mParams[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { mParams[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { return Get<float>(id); }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { mParams[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { return Get<int>(id); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            mState = StringToHash(stateName);
            mFullPath = StringToHash("Base Layer." + stateName);
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { mState = mFullPath = stateNameHash; }
        public void CrossFade(string stateName, float transitionDuration, int layer = -1) { Play(stateName, layer); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(mFullPath, mState, speed); }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }
        public string GetLayerName(int layerIndex) { return "Base Layer"; }
        public void Rebind() { mParams.Clear(); mState = mFullPath = 0; }
    }

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }

    public sealed class ParticleSystem : Component
    {
        [NonSerialized] bool mPlaying, mPaused;

        public float playbackSpeed { get; set; } = 1f;
        public ParticleSystemSimulationSpace simulationSpace { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public float startDelay { get; set; }
        public float startRotation { get; set; }
        public float gravityModifier { get; set; }
        public float emissionRate { get; set; } = 10f;
        public int maxParticles { get; set; } = 1000;
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public uint randomSeed { get; set; }
        public int particleCount { get { return 0; } }
        public bool isPlaying { get { return mPlaying && !mPaused; } }
        public bool isPaused { get { return mPaused; } }
        public bool isStopped { get { return !mPlaying; } }
        public bool isEmitting { get { return isPlaying; } }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play(bool withChildren = true) { foreach (ParticleSystem p in Family(withChildren)) { p.mPlaying = true; p.mPaused = false; } }
        public void Stop(bool withChildren = true) { foreach (ParticleSystem p in Family(withChildren)) { p.mPlaying = false; p.mPaused = false; } }
        public void Pause(bool withChildren = true) { foreach (ParticleSystem p in Family(withChildren)) if (p.mPlaying) p.mPaused = true; }
        public void Clear(bool withChildren = true) { }
        public void Simulate(float t, bool withChildren = true, bool restart = true) { }
        public void Emit(int count) { }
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

    // The one (back-facing) camera sees the picture in imageFile, or the pixels given to SetImage.
    public sealed class WebCamTexture : Texture
    {
        static string sImageFile;
        static bool sDirty;
        static int sWidth, sHeight;
        static Color32[] sPixels;
        [NonSerialized] bool mPlaying;

        public WebCamTexture() : this("", 0, 0, 0) { }
        public WebCamTexture(string deviceName) : this(deviceName, 0, 0, 0) { }
        public WebCamTexture(int requestedWidth, int requestedHeight) : this("", requestedWidth, requestedHeight, 0) { }
        public WebCamTexture(int requestedWidth, int requestedHeight, int requestedFPS) : this("", requestedWidth, requestedHeight, requestedFPS) { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) : this(deviceName, requestedWidth, requestedHeight, 0) { }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
            this.requestedFPS = requestedFPS;
        }

        // Setting it (even to the same path) re-reads the file at the next use; null means no picture.
        public static string imageFile { get { return sImageFile; } set { sImageFile = value; sDirty = true; } }

        // Pixels row by row, the bottom row of the picture first; null means no picture.
        public static void SetImage(int width, int height, Color32[] pixels)
        {
            sImageFile = null;
            sDirty = false;
            sWidth = width;
            sHeight = height;
            sPixels = pixels == null ? null : (Color32[])pixels.Clone();
        }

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

        public string deviceName { get; set; }
        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }
        public float requestedFPS { get; set; }
        public bool isPlaying { get { return mPlaying; } }
        public bool isReadable { get { return true; } }
        public bool didUpdateThisFrame { get { return mPlaying && Image != null; } }
        public int videoRotationAngle { get { return 0; } }
        public bool videoVerticallyMirrored { get { return false; } }
        public override int width { get { return Image != null ? sWidth : 16; } set { } }
        public override int height { get { return Image != null ? sHeight : 16; } set { } }

        public void Play() { mPlaying = true; }
        public void Pause() { mPlaying = false; }
        public void Stop() { mPlaying = false; }

        public Color32[] GetPixels32() { return GetPixels32(null); }
        public Color32[] GetPixels32(Color32[] colors)
        {
            Color32[] img = Image;
            int n = width * height;
            if (colors == null || colors.Length < n) colors = new Color32[n];
            if (img != null) Array.Copy(img, colors, Math.Min(n, img.Length));
            else Array.Clear(colors, 0, n);
            return colors;
        }
        public Color[] GetPixels() { return GetPixels32().Select(c => (Color)c).ToArray(); }
        public Color GetPixel(int x, int y)
        {
            Color32[] img = Image;
            if (img == null) return new Color(0f, 0f, 0f, 0f);
            return img[Mathf.Clamp(y, 0, sHeight - 1) * sWidth + Mathf.Clamp(x, 0, sWidth - 1)];
        }
    }

    // A real HTTP request, started at construction: a POST of postData when it is given, else a GET.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool mDone;
        byte[] mBytes = new byte[0];
        string mError;
        Dictionary<string, string> mResponseHeaders = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Dictionary<string, string> h = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
            Task.Run(() => Send(url, postData, h));
        }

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
                        byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        h["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                        foreach (var kv in resp.Headers.Concat(resp.Content.Headers)) h[kv.Key] = string.Join(", ", kv.Value);
                        mResponseHeaders = h;
                        mBytes = body;
                        if (!resp.IsSuccessStatusCode) mError = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (TaskCanceledException) { mError = "Request timeout"; }
            catch (Exception e) { mError = e.GetBaseException().Message; }
            finally { mDone = true; }
        }

        public string url { get; private set; }
        public bool isDone { get { return mDone; } }
        public override bool keepWaiting { get { return !mDone; } }
        public float progress { get { return mDone ? 1f : 0f; } }
        public float uploadProgress { get { return mDone ? 1f : 0f; } }
        public string error { get { return mDone ? mError : null; } }
        public byte[] bytes { get { return mDone ? mBytes : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public Dictionary<string, string> responseHeaders { get { return mDone ? mResponseHeaders : new Dictionary<string, string>(); } }
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public void Dispose() { }
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
    }
}

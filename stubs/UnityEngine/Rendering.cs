// Stand-in for the Unity engine's rendering: Camera, renderers, materials, shaders, meshes, textures,
// sprites, lights, canvases, text meshes, gizmos, PNG encoding and the UI text generator. Nothing is
// drawn: every part keeps what is written to it and gives sensible values back. What computes:
// Camera.main and the camera's screen/viewport/world conversions, per-renderer material instances,
// texture pixel buffers, mesh bounds, sprite bounds, PNG encoding and decoding, and a simple
// fixed-advance layout in TextGenerator (half the font size per character, one font size per line).
// Inert: rendering itself (RenderToCubemap, ReadPixels, Gizmos), shaders, lights.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> sCameras = new List<Camera>();
        [NonSerialized] float mAspect;

        public Camera() { sCameras.Add(this); }

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
        public bool allowHDR { get; set; }
        public bool useOcclusionCulling { get; set; } = true;

        public float aspect { get { return mAspect > 0f ? mAspect : pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } set { mAspect = value; } }
        public void ResetAspect() { mAspect = 0f; }
        public float pixelWidth { get { return rect.width * ScreenW; } }
        public float pixelHeight { get { return rect.height * ScreenH; } }
        public Rect pixelRect { get { return new Rect(rect.x * ScreenW, rect.y * ScreenH, pixelWidth, pixelHeight); } }
        float ScreenW { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float ScreenH { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        static bool Live(Camera c) { return !c.mDestroyed && c.mGameObject != null && c.mGameObject.mLive; }

        public static Camera main
        {
            get
            {
                sCameras.RemoveAll(c => c.mDestroyed);
                foreach (Camera c in sCameras) if (Live(c) && c.isActiveAndEnabled && c.tag == "MainCamera") return c;
                foreach (Camera c in sCameras) if (Live(c)) return c;
                return null;
            }
        }
        public static Camera current { get { return null; } }
        public static Camera[] allCameras { get { return sCameras.Where(c => Live(c) && c.isActiveAndEnabled).ToArray(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }

        public void Render() { }
        public bool RenderToCubemap(Cubemap cubemap) { return true; }
        public bool RenderToCubemap(Cubemap cubemap, int faceMask) { return true; }
        public bool RenderToCubemap(RenderTexture cubemap) { return true; }

        // Half the view's height at distance z in front of the camera.
        float HalfHeight(float z) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width == 0f ? 0f : (position.x - p.x) / p.width, p.height == 0f ? 0f : (position.y - p.y) / p.height, position.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
            return new Ray(transform.position, ViewportToWorldPoint(new Vector3(position.x, position.y, 1f)) - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] readonly List<Material> mOwned = new List<Material>();

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool receiveShadows { get; set; } = true;
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        // Reading materials gives this renderer its own copies of the shared materials, once.
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Material m = m_Materials[i];
                    if (m != null && !mOwned.Contains(m)) m_Materials[i] = Own(new Material(m) { name = m.name + " (Instance)" });
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null) sharedMaterial = Own(new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" });
                return materials[0];
            }
            set { sharedMaterial = value; }
        }
        Material Own(Material m) { mOwned.Add(m); return m; }

        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
        public Bounds bounds
        {
            get
            {
                Bounds b = LocalBounds();
                Vector3 s = transform.lossyScale, size = b.size;
                return new Bounds(transform.TransformPoint(b.center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : base.LocalBounds();
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite ?? (m_Sprite = new Sprite()); } set { m_Sprite = value; } }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        internal override Bounds LocalBounds() { return sprite.bounds; }
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> mProps = new Dictionary<string, object>();
        [NonSerialized] readonly HashSet<string> mKeywords = new HashSet<string>();

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public string[] shaderKeywords { get { return mKeywords.ToArray(); } set { mKeywords.Clear(); if (value != null) mKeywords.UnionWith(value); } }

        T Get<T>(string key, T fallback) { return mProps.TryGetValue(key, out object v) && v is T t ? t : fallback; }

        public bool HasProperty(string name) { return mProps.ContainsKey(name); }
        public void SetColor(string name, Color value) { mProps[name] = (Vector4)value; }
        public Color GetColor(string name) { return Get(name, name == "_Color" ? (Vector4)Color.white : new Vector4(0f, 0f, 0f, 0f)); }
        public void SetVector(string name, Vector4 value) { mProps[name] = value; }
        public Vector4 GetVector(string name) { return Get(name, new Vector4(0f, 0f, 0f, 0f)); }
        public void SetFloat(string name, float value) { mProps[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetInt(string name, int value) { mProps[name] = (float)value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetMatrix(string name, Matrix4x4 value) { mProps[name] = value; }
        public Matrix4x4 GetMatrix(string name) { return Get(name, Matrix4x4.identity); }
        public void SetTexture(string name, Texture value) { mProps[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTextureOffset(string name, Vector2 value) { mProps[name + "_Offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_Offset", Vector2.zero); }
        public void SetTextureScale(string name, Vector2 value) { mProps[name + "_Scale"] = value; }
        public Vector2 GetTextureScale(string name) { return Get(name + "_Scale", Vector2.one); }
        public void EnableKeyword(string keyword) { mKeywords.Add(keyword); }
        public void DisableKeyword(string keyword) { mKeywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return mKeywords.Contains(keyword); }
        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var kv in mat.mProps) mProps[kv.Key] = kv.Value;
            mKeywords.UnionWith(mat.mKeywords);
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> sIds = new Dictionary<string, int>();

        Shader() { }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!sShaders.TryGetValue(name, out Shader s)) sShaders[name] = s = new Shader { name = name };
            return s;
        }
        public static int PropertyToID(string name)
        {
            if (!sIds.TryGetValue(name, out int id)) sIds[name] = id = sIds.Count + 1;
            return id;
        }
        public bool isSupported { get { return true; } }
        public int renderQueue { get { return 2000; } }
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalVector(string name, Vector4 value) { }
        public static void SetGlobalTexture(string name, Texture value) { }
        public static void SetGlobalMatrix(string name, Matrix4x4 value) { }
    }

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public sealed class Mesh : Object
    {
        Vector3[] mVertices = new Vector3[0];
        Vector3[] mNormals = new Vector3[0];
        Vector4[] mTangents = new Vector4[0];
        Vector2[] mUv = new Vector2[0], mUv2 = new Vector2[0];
        Color[] mColors = new Color[0];
        Color32[] mColors32 = new Color32[0];
        readonly List<int[]> mIndices = new List<int[]> { new int[0] };
        readonly List<MeshTopology> mTopology = new List<MeshTopology> { MeshTopology.Triangles };
        Bounds mBounds;

        public Mesh() { }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices { get { return Copy(mVertices); } set { mVertices = Copy(value); RecalculateBounds(); } }
        public int vertexCount { get { return mVertices.Length; } }
        public Vector3[] normals { get { return Copy(mNormals); } set { mNormals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(mTangents); } set { mTangents = Copy(value); } }
        public Vector2[] uv { get { return Copy(mUv); } set { mUv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(mUv2); } set { mUv2 = Copy(value); } }
        public Color[] colors { get { return Copy(mColors); } set { mColors = Copy(value); } }
        public Color32[] colors32 { get { return Copy(mColors32); } set { mColors32 = Copy(value); } }
        public Bounds bounds { get { return mBounds; } set { mBounds = value; } }
        public int[] triangles
        {
            get { return mIndices.SelectMany(i => i).ToArray(); }
            set { subMeshCount = 1; SetTriangles(value, 0); }
        }
        public int subMeshCount
        {
            get { return mIndices.Count; }
            set
            {
                int n = Math.Max(0, value);
                while (mIndices.Count < n) { mIndices.Add(new int[0]); mTopology.Add(MeshTopology.Triangles); }
                if (mIndices.Count > n) { mIndices.RemoveRange(n, mIndices.Count - n); mTopology.RemoveRange(n, mTopology.Count - n); }
            }
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { SetIndices(indices, topology, submesh, true); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
        {
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            mIndices[submesh] = Copy(indices);
            mTopology[submesh] = topology;
            if (calculateBounds) RecalculateBounds();
        }
        public void SetTriangles(int[] triangles, int submesh) { SetIndices(triangles, MeshTopology.Triangles, submesh, true); }
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds) { SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds); }
        public void SetTriangles(List<int> triangles, int submesh) { SetTriangles(triangles.ToArray(), submesh); }
        public int[] GetIndices(int submesh) { return Copy(mIndices[submesh]); }
        public int[] GetTriangles(int submesh) { return GetIndices(submesh); }
        public MeshTopology GetTopology(int submesh) { return mTopology[submesh]; }
        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else if (channel == 1) uv2 = uvs.ToArray(); }
        public void SetColors(List<Color32> inColors) { colors32 = inColors.ToArray(); }
        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }

        public void RecalculateBounds()
        {
            if (mVertices.Length == 0) { mBounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Bounds b = new Bounds(mVertices[0], Vector3.zero);
            foreach (Vector3 v in mVertices) b.Encapsulate(v);
            mBounds = b;
        }
        public void RecalculateNormals() { mNormals = new Vector3[mVertices.Length]; }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            mVertices = new Vector3[0]; mNormals = new Vector3[0]; mTangents = new Vector4[0];
            mUv = new Vector2[0]; mUv2 = new Vector2[0]; mColors = new Color[0]; mColors32 = new Color32[0];
            for (int i = 0; i < mIndices.Count; i++) mIndices[i] = new int[0];
            mBounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        internal Mesh Copy()
        {
            Mesh m = new Mesh
            {
                name = name + " Instance", mVertices = mVertices, mNormals = mNormals, mTangents = mTangents, mUv = mUv, mUv2 = mUv2,
                mColors = mColors, mColors32 = mColors32, mBounds = mBounds
            };
            m.mIndices.Clear(); m.mIndices.AddRange(mIndices);
            m.mTopology.Clear(); m.mTopology.AddRange(mTopology);
            return m;
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        [NonSerialized] Mesh mOwned;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
        // Reading mesh gives this filter its own copy of the shared mesh, once.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = mOwned = new Mesh();
                else if (m_Mesh != mOwned) m_Mesh = mOwned = m_Mesh.Copy();
                return m_Mesh;
            }
            set { m_Mesh = mOwned = value; }
        }
    }

    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13,
        BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, PVRTC_RGB2 = 30,
        PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ETC2_RGB = 45, ETC2_RGBA8 = 47
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9, ARGBFloat = 11, RFloat = 14, R8 = 16 }

    public enum CubemapFace { Unknown = -1, PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }

    public class Texture : Object
    {
        int mWidth, mHeight;

        protected Texture() { }
        public virtual int width { get { return mWidth; } set { mWidth = value; } }
        public virtual int height { get { return mHeight; } set { mHeight = value; } }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        static Texture2D sWhite, sBlack;
        Color[] mPixels;

        Texture2D() : this(64, 64) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            mipmapCount = mipChain ? 1 + (int)Math.Log(Math.Max(1, Math.Max(width, height)), 2) : 1;
        }

        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }
        public static Texture2D whiteTexture { get { return sWhite ?? (sWhite = Filled(Color.white)); } }
        public static Texture2D blackTexture { get { return sBlack ?? (sBlack = Filled(Color.black)); } }
        static Texture2D Filled(Color c) { Texture2D t = new Texture2D(4, 4); for (int i = 0; i < 16; i++) t.Pixels[i] = c; return t; }

        // Row 0 is the bottom row of the picture, as in the engine.
        internal Color[] Pixels { get { return mPixels ?? (mPixels = new Color[Math.Max(0, width * height)]); } }
        internal bool HasPixels { get { return mPixels != null; } }

        public Color GetPixel(int x, int y)
        {
            if (width == 0 || height == 0) return new Color(0f, 0f, 0f, 0f);
            return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color; }
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * width), (int)(v * height)); }
        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }
        public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length)); }
        public void SetPixels(Color[] colors, int miplevel) { if (miplevel == 0) SetPixels(colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public Color32[] GetPixels32() { return Pixels.Select(c => (Color32)c).ToArray(); }
        public void SetPixels32(Color32[] colors) { for (int i = 0; i < Math.Min(colors.Length, Pixels.Length); i++) Pixels[i] = colors[i]; }
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { _ = Pixels; }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            mPixels = null;
            return true;
        }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture sActive;
        bool mCreated;

        RenderTexture() : this(256, 256, 24) { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get { return sActive; } set { sActive = value; } }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool Create() { mCreated = true; return true; }
        public bool IsCreated() { return mCreated; }
        public void Release() { mCreated = false; }
        public void DiscardContents() { }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
    }

    public sealed class Cubemap : Texture
    {
        readonly Dictionary<CubemapFace, Color[]> mFaces = new Dictionary<CubemapFace, Color[]>();

        Cubemap() : this(64, TextureFormat.RGBA32, false) { }
        public Cubemap(int width, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            height = width;
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }
        public Color[] GetPixels(CubemapFace face) { return GetPixels(face, 0); }
        public Color[] GetPixels(CubemapFace face, int miplevel)
        {
            return mFaces.TryGetValue(face, out Color[] p) ? (Color[])p.Clone() : new Color[width * width];
        }
        public void SetPixels(Color[] colors, CubemapFace face) { SetPixels(colors, face, 0); }
        public void SetPixels(Color[] colors, CubemapFace face, int miplevel)
        {
            Color[] p = new Color[width * width];
            Array.Copy(colors, p, Math.Min(colors.Length, p.Length));
            mFaces[face] = p;
        }
        public Color GetPixel(CubemapFace face, int x, int y) { return GetPixels(face)[Mathf.Clamp(y, 0, width - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public sealed class Sprite : Object
    {
        Texture2D mTexture;
        Rect mRect = new Rect(0f, 0f, 100f, 100f);
        Vector2 mPivot = new Vector2(0.5f, 0.5f);
        float mPixelsPerUnit = 100f;

        internal Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f, 0u); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0u); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude)
        {
            return new Sprite { mTexture = texture, mRect = rect, mPivot = pivot, mPixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f, name = texture != null ? texture.name : "" };
        }

        public Texture2D texture { get { return mTexture ?? (mTexture = new Texture2D(Math.Max(1, (int)mRect.width), Math.Max(1, (int)mRect.height))); } }
        public Rect rect { get { return mRect; } }
        public Rect textureRect { get { return mRect; } }
        public Vector2 textureRectOffset { get { return Vector2.zero; } }
        public Vector2 pivot { get { return new Vector2(mPivot.x * mRect.width, mPivot.y * mRect.height); } }
        public float pixelsPerUnit { get { return mPixelsPerUnit; } }
        public Vector4 border { get { return new Vector4(0f, 0f, 0f, 0f); } }
        public bool packed { get { return false; } }
        public Bounds bounds
        {
            get
            {
                float w = mRect.width / mPixelsPerUnit, h = mRect.height / mPixelsPerUnit;
                return new Bounds(new Vector3((0.5f - mPivot.x) * w, (0.5f - mPivot.y) * h, 0f), new Vector3(w, h, 0.2f));
            }
        }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public float bounceIntensity { get; set; } = 1f;
        public int cullingMask { get; set; } = -1;
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public bool pixelPerfect { get; set; }
        public bool overridePixelPerfect { get; set; }
        public bool overrideSorting { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int targetDisplay { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;

        Canvas ParentCanvas { get { Transform p = transform.parent; return p == null ? null : p.gameObject.GetComponentInParent<Canvas>(); } }
        public bool isRootCanvas { get { return ParentCanvas == null; } }
        public Canvas rootCanvas { get { Canvas c = this; for (Canvas p = ParentCanvas; p != null; p = p.ParentCanvas) c = p; return c; } }
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor anchor { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public float offsetZ { get; set; }
        public float tabSize { get; set; } = 4f;
        public bool richText { get; set; } = true;
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }

        public bool dynamic { get { return true; } }
        public int fontSize { get; set; }
        public int lineHeight { get { return fontSize > 0 ? fontSize : 16; } }
        public Material material { get; set; }
        public string[] fontNames { get; set; } = new string[0];
        public bool HasCharacter(char c) { return true; }
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font(fontname) { fontSize = size }; }
        public static string[] GetOSInstalledFontNames() { return new string[0]; }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public static class ImageConversion
    {
        static uint[] sCrcTable;

        internal static uint Crc32(byte[] data, int start, int count, uint crc = 0u)
        {
            if (sCrcTable == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                sCrcTable = t;
            }
            crc = ~crc;
            for (int i = start; i < start + count; i++) crc = sCrcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            BigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            byte[] crc = new byte[4];
            BigEndian(crc, 0, (int)Crc32(data, 0, data.Length, Crc32(head, 4, 4)));
            s.Write(crc, 0, 4);
        }
        static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = Math.Max(1, tex.width), h = Math.Max(1, tex.height), ch = tex.format == TextureFormat.RGB24 ? 3 : 4;
            Color[] px = tex.HasPixels && tex.width * tex.height == w * h ? tex.Pixels : null;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + w * ch];
                for (int y = h - 1; y >= 0; y--)
                {
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = px == null ? new Color32(0, 0, 0, 0) : (Color32)px[y * w + x];
                        int i = 1 + x * ch;
                        row[i] = c.r; row[i + 1] = c.g; row[i + 2] = c.b;
                        if (ch == 4) row[i + 3] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            BigEndian(ihdr, 0, w);
            BigEndian(ihdr, 4, h);
            ihdr[8] = 8;
            ihdr[9] = (byte)(ch == 4 ? 6 : 2);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Decodes PNG, JPEG, BMP, TGA, GIF...; row 0 of the result is the bottom row of the picture.
        internal static Color32[] Decode(byte[] data, out int width, out int height)
        {
            StbImageSharp.ImageResult img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            width = img.Width;
            height = img.Height;
            Color32[] px = new Color32[width * height];
            byte[] d = img.Data;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int s = ((height - 1 - y) * width + x) * 4;
                    px[y * width + x] = new Color32(d[s], d[s + 1], d[s + 2], d[s + 3]);
                }
            return px;
        }

        public static bool LoadImage(this Texture2D tex, byte[] data) { return LoadImage(tex, data, false); }
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            Color32[] px;
            int w, h;
            try { px = Decode(data, out w, out h); }
            catch (Exception) { return false; }
            tex.Resize(w, h);
            tex.SetPixels32(px);
            return true;
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
        public Vector2 uv2;
        public Vector2 uv3;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero, normal = Vector3.back, tangent = new Vector4(1f, 0f, 0f, -1f), color = new Color32(255, 255, 255, 255),
            uv0 = Vector2.zero, uv1 = Vector2.zero, uv2 = Vector2.zero, uv3 = Vector2.zero
        };
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
        public float charWidth;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
        public float topY;
        public float leading;
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public bool alignByGeometry;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public bool updateBounds;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
        public bool generateOutOfBounds;
    }

    // Lays text out with a fixed advance: a quad of four vertices per character (newlines and spaces
    // included) plus one empty quad at the end, as the engine's generator does.
    public sealed class TextGenerator
    {
        readonly List<UIVertex> mVerts = new List<UIVertex>();
        readonly List<UICharInfo> mChars = new List<UICharInfo>();
        readonly List<UILineInfo> mLines = new List<UILineInfo>();

        public TextGenerator() { }
        public TextGenerator(int initialCapacity) { }

        public IList<UIVertex> verts { get { return mVerts; } }
        public IList<UICharInfo> characters { get { return mChars; } }
        public IList<UILineInfo> lines { get { return mLines; } }
        public int vertexCount { get { return mVerts.Count; } }
        public int characterCount { get { return mChars.Count; } }
        public int characterCountVisible { get { return Math.Max(0, mChars.Count - 1); } }
        public int lineCount { get { return mLines.Count; } }
        public Rect rectExtents { get; private set; }
        public int fontSizeUsedForBestFit { get; private set; }

        public UIVertex[] GetVerticesArray() { return mVerts.ToArray(); }
        public void Invalidate() { mVerts.Clear(); mChars.Clear(); mLines.Clear(); rectExtents = new Rect(); }
        public bool PopulateWithErrors(string str, TextGenerationSettings settings, GameObject context) { return Populate(str, settings); }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            settings.horizontalOverflow = HorizontalWrapMode.Overflow;
            TextGenerator g = new TextGenerator();
            g.Populate(str, settings);
            return g.rectExtents.width;
        }
        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            settings.verticalOverflow = VerticalWrapMode.Overflow;
            TextGenerator g = new TextGenerator();
            g.Populate(str, settings);
            return g.rectExtents.height;
        }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            Invalidate();
            str = str ?? "";
            int n = str.Length, size = settings.fontSize > 0 ? settings.fontSize : 14;
            fontSizeUsedForBestFit = size;
            float scale = settings.scaleFactor > 0f ? settings.scaleFactor : 1f;
            float adv = size * 0.5f, lh = size * (settings.lineSpacing > 0f ? settings.lineSpacing : 1f);
            bool wrap = settings.horizontalOverflow == HorizontalWrapMode.Wrap && settings.generationExtents.x > 0f;
            float maxW = wrap ? settings.generationExtents.x : float.MaxValue;

            int[] line = new int[n + 1], col = new int[n + 1];
            int ln = 0, start = 0, space = -1;
            for (int i = 0; i < n; i++)
            {
                char c = str[i];
                if (c != '\n' && c != ' ' && i > start && (i - start + 1) * adv > maxW)
                {
                    int brk = space >= start ? space + 1 : i;
                    ln++; start = brk; space = -1;
                    for (int j = brk; j < i; j++) { line[j] = ln; col[j] = j - brk; }
                }
                line[i] = ln; col[i] = i - start;
                if (c == ' ') space = i;
                if (c == '\n') { ln++; start = i + 1; space = -1; }
            }
            line[n] = ln; col[n] = n - start;

            float[] lineW = new float[ln + 1];
            for (int i = 0; i < n; i++) if (str[i] != '\n') lineW[line[i]] = Math.Max(lineW[line[i]], (col[i] + 1) * adv);
            float totalH = (ln + 1) * lh, maxLine = lineW.Max();
            Vector2 ext = settings.generationExtents;
            Rect r = new Rect(-settings.pivot.x * ext.x, -settings.pivot.y * ext.y, ext.x, ext.y);
            int hAlign = (int)settings.textAnchor % 3, vAlign = (int)settings.textAnchor / 3;
            float top = vAlign == 0 ? r.yMax : vAlign == 1 ? r.center.y + totalH / 2f : r.yMin + totalH;
            float X0(int l) { return hAlign == 0 ? r.xMin : hAlign == 1 ? r.center.x - lineW[l] / 2f : r.xMax - lineW[l]; }

            Color32 color = settings.color;
            for (int l = 0; l <= ln; l++)
                mLines.Add(new UILineInfo { startCharIdx = Array.IndexOf(line, l), height = (int)(lh * scale), topY = (top - l * lh) * scale });
            for (int i = 0; i <= n; i++)
            {
                float x = X0(line[i]) + col[i] * adv, y = top - line[i] * lh, w = i < n && str[i] != '\n' ? adv : 0f;
                mChars.Add(new UICharInfo { cursorPos = new Vector2(x * scale, y * scale), charWidth = w * scale });
                foreach (Vector2 p in new[] { new Vector2(x, y), new Vector2(x + w, y), new Vector2(x + w, y - lh), new Vector2(x, y - lh) })
                {
                    UIVertex v = UIVertex.simpleVert;
                    v.position = new Vector3(p.x * scale, p.y * scale, 0f);
                    v.color = color;
                    mVerts.Add(v);
                }
            }
            float left = Enumerable.Range(0, ln + 1).Min(l => X0(l));
            rectExtents = new Rect(left * scale, (top - totalH) * scale, maxLine * scale, totalH * scale);
            return true;
        }
    }
}

// Stand-in for the Unity engine's rendering: Camera, renderers, materials, shaders, meshes, textures,
// sprites, lights, canvases, text meshes, gizmos, image decoding and the UI text generator. Nothing is
// drawn: every part keeps what is written to it and gives sensible values back. What computes:
// Camera.main and the camera's screen/viewport/world conversions, per-renderer material instances,
// sprite bounds, image decoding for the webcam, and a simple fixed-advance layout in TextGenerator
// (half the font size per character, one font size per line). Inert: rendering itself
// (RenderToCubemap, ReadPixels, texture pixels, EncodeToPNG, Gizmos), shaders, lights.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }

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
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        public float aspect { get { return mAspect > 0f ? mAspect : pixelHeight > 0f ? pixelWidth / pixelHeight : 1f; } set { mAspect = value; } }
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
                // Unlike Unity, which gives null when no enabled camera is tagged MainCamera, this
                // stub falls back to the first live camera of any tag, even a disabled one.
                foreach (Camera c in sCameras) if (Live(c)) return c;
                return null;
            }
        }
        /// <summary>
        /// Returns true and draws nothing into the cubemap, whereas Unity renders the scene into
        /// its six faces.
        /// </summary>
        public bool RenderToCubemap(Cubemap cubemap) { return true; }

        // Half the view's height at distance z in front of the camera.
        float HalfHeight(float z) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width == 0f ? 0f : (position.x - p.x) / p.width, p.height == 0f ? 0f : (position.y - p.y) / p.height, position.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] readonly List<Material> mOwned = new List<Material>();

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
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;

        /// <summary>
        /// Unlike Unity, which gives null when no sprite is set, this getter creates a blank 100 by
        /// 100 sprite and keeps it.
        /// </summary>
        public Sprite sprite { get { return m_Sprite ?? (m_Sprite = new Sprite()); } set { m_Sprite = value; } }
        public Color color { get; set; } = Color.white;
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> mProps = new Dictionary<string, object>();

        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (var kv in source.mProps) mProps[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        public Color color { get { return Get("_Color", Color.white); } set { mProps["_Color"] = value; } }
        public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { mProps["_MainTex"] = value; } }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_Offset", Vector2.zero); } set { mProps["_MainTex_Offset"] = value; } }

        T Get<T>(string key, T fallback) { return mProps.TryGetValue(key, out object v) && v is T t ? t : fallback; }

        public void SetColor(string name, Color value) { mProps[name] = value; }
        public void SetVector(string name, Vector4 value) { mProps[name] = value; }
        public void SetFloat(string name, float value) { mProps[name] = value; }
        public void SetMatrix(string name, Matrix4x4 value) { mProps[name] = value; }
        public void SetTexture(string name, Texture value) { mProps[name] = value; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();

        Shader() { }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            // Any non-null name gives a shader, created and cached on first use, whereas Unity
            // gives null for a shader it cannot find.
            if (!sShaders.TryGetValue(name, out Shader s)) sShaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public enum MeshTopology { Triangles = 0, Points = 5 }

    public sealed class Mesh : Object
    {
        Vector3[] mVertices = new Vector3[0];
        Vector3[] mNormals = new Vector3[0];
        Vector2[] mUv = new Vector2[0];
        Color[] mColors = new Color[0];
        Color32[] mColors32 = new Color32[0];
        readonly List<int[]> mIndices = new List<int[]> { new int[0] };

        public Mesh() { }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices { get { return Copy(mVertices); } set { mVertices = Copy(value); } }
        public Vector3[] normals { get { return Copy(mNormals); } set { mNormals = Copy(value); } }
        public Vector2[] uv { get { return Copy(mUv); } set { mUv = Copy(value); } }
        public Color[] colors { get { return Copy(mColors); } set { mColors = Copy(value); } }
        public Color32[] colors32 { get { return Copy(mColors32); } set { mColors32 = Copy(value); } }
        public Bounds bounds { get; set; }
        public int subMeshCount
        {
            get { return mIndices.Count; }
            set
            {
                int n = Math.Max(0, value);
                while (mIndices.Count < n) mIndices.Add(new int[0]);
                if (mIndices.Count > n) mIndices.RemoveRange(n, mIndices.Count - n);
            }
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            // The topology argument is not stored. An index past the last submesh grows
            // subMeshCount here, whereas Unity rejects an out-of-range submesh index.
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            mIndices[submesh] = Copy(indices);
        }
        public void SetTriangles(int[] triangles, int submesh) { SetIndices(triangles, MeshTopology.Triangles, submesh); }
        public void MarkDynamic() { }
        public void RecalculateBounds()
        {
            Vector3 min = mVertices.Length > 0 ? mVertices[0] : Vector3.zero, max = min;
            foreach (Vector3 v in mVertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
        public void Clear()
        {
            mVertices = new Vector3[0]; mNormals = new Vector3[0]; mUv = new Vector2[0]; mColors = new Color[0]; mColors32 = new Color32[0];
            for (int i = 0; i < mIndices.Count; i++) mIndices[i] = new int[0];
        }

        internal Mesh Copy()
        {
            Mesh m = new Mesh { name = name + " Instance", mVertices = mVertices, mNormals = mNormals, mUv = mUv, mColors = mColors, mColors32 = mColors32, bounds = bounds };
            m.mIndices.Clear(); m.mIndices.AddRange(mIndices);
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

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public enum CubemapFace { PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }

    public class Texture : Object
    {
        int mWidth, mHeight;

        protected Texture() { }
        public virtual int width { get { return mWidth; } set { mWidth = value; } }
        public virtual int height { get { return mHeight; } set { mHeight = value; } }
    }

    // No pixels are kept: nothing draws them and nothing reads them back.
    public sealed class Texture2D : Texture
    {
        Texture2D() : this(64, 64) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        /// <summary>
        /// SetPixels, ReadPixels and Apply do nothing here, whereas in Unity they write the
        /// texture's pixels and upload them.
        /// </summary>
        public void SetPixels(Color[] colors) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        RenderTexture() : this(256, 256, 24, RenderTextureFormat.ARGB32) { }
        /// <summary>
        /// Depth and format are ignored, and Create reports success without allocating anything,
        /// unlike Unity, which creates the GPU texture.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }

        public static RenderTexture active { get; set; }
        public bool Create() { return true; }
    }

    public sealed class Cubemap : Texture
    {
        Cubemap() : this(64, TextureFormat.RGBA32, false) { }
        public Cubemap(int width, TextureFormat textureFormat, bool mipChain) { this.width = width; height = width; }

        /// <summary>
        /// Gives width × width all-zero colors whatever was rendered, whereas Unity returns the
        /// pixels stored for that face.
        /// </summary>
        public Color[] GetPixels(CubemapFace face) { return new Color[width * width]; }
    }

    public sealed class Sprite : Object
    {
        Rect mRect = new Rect(0f, 0f, 100f, 100f);
        Vector2 mPivot = new Vector2(0.5f, 0.5f);
        const float k_PixelsPerUnit = 100f;

        internal Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { mRect = rect, mPivot = pivot, name = texture != null ? texture.name : "" };
        }
        public Bounds bounds
        {
            get
            {
                float w = mRect.width / k_PixelsPerUnit, h = mRect.height / k_PixelsPerUnit;
                return new Bounds(new Vector3((0.5f - mPivot.x) * w, (0.5f - mPivot.y) * h, 0f), new Vector3(w, h, 0.2f));
            }
        }
    }

    public enum LightType { Directional = 1, Point = 2 }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public bool overridePixelPerfect { get; set; }
        public bool overrideSorting { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public enum FontStyle { Normal = 0 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public sealed class Font : Object
    {
        public Font() { }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        /// <summary>
        /// These draw nothing here, whereas Unity draws the shapes as gizmos in the Scene view.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class ImageConversion
    {
        /// <summary>
        /// Returns an empty array rather than the PNG-encoded bytes Unity produces.
        /// </summary>
        public static byte[] EncodeToPNG(this Texture2D tex) { return new byte[0]; }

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
    }

    public struct UIVertex
    {
        public Vector3 position;
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
        public float charWidth;
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public float scaleFactor;
        public TextAnchor textAnchor;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }

    // Lays text out with a fixed advance: a quad of four vertices per character (newlines and spaces
    // included) plus one empty quad at the end, as the engine's generator does.
    public sealed class TextGenerator
    {
        readonly List<UIVertex> mVerts = new List<UIVertex>();
        readonly List<UICharInfo> mChars = new List<UICharInfo>();

        public IList<UIVertex> verts { get { return mVerts; } }
        public IList<UICharInfo> characters { get { return mChars; } }
        public int characterCount { get { return mChars.Count; } }
        public Rect rectExtents { get; private set; }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            mVerts.Clear();
            mChars.Clear();
            str = str ?? "";
            int n = str.Length, size = settings.fontSize > 0 ? settings.fontSize : 14;
            float scale = settings.scaleFactor > 0f ? settings.scaleFactor : 1f;
            float adv = size * 0.5f, lh = size;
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

            for (int i = 0; i <= n; i++)
            {
                float x = X0(line[i]) + col[i] * adv, y = top - line[i] * lh, w = i < n && str[i] != '\n' ? adv : 0f;
                mChars.Add(new UICharInfo { cursorPos = new Vector2(x * scale, y * scale), charWidth = w * scale });
                foreach (Vector2 p in new[] { new Vector2(x, y), new Vector2(x + w, y), new Vector2(x + w, y - lh), new Vector2(x, y - lh) })
                    mVerts.Add(new UIVertex { position = new Vector3(p.x * scale, p.y * scale, 0f) });
            }
            float left = Enumerable.Range(0, ln + 1).Min(l => X0(l));
            rectExtents = new Rect(left * scale, (top - totalH) * scale, maxLine * scale, totalH * scale);
            return true;
        }
    }
}

/*
 * Builds a two-submesh light cone mesh and feeds shader parameters to its two materials.
 * Initialize, run from the first Update, fills submesh 0 with an 11 by 11 vertex grid and submesh
 * 1 with a four-triangle cap. It then caches the materials and sets _AtVec, _LenWidAngle and
 * _Color on them. In the editor Update re-sends those parameters every frame, while a player build
 * sends them only once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LightCone : MonoBehaviour
{

    private const int kNumConeColumns = 10;
    private const int kNumConeRows = 10;

    private bool mInitialized = false;
    private Material mConeMaterial;
    private Material mEndMaterial;

    public float Length = 1.0f;
    public float Width = 1.0f;
    public float Angle = 1.0f;
    public Color Color = Color.white;

    void Start()
    {
    }

    void Update()
    {

        if (!mInitialized)
        {
            Initialize();
        }

        // Application.isEditor is also true in editor Play mode. In a build, changes to Length,
        // Width, Angle or Color after the first frame never reach the materials.
        if (Application.isEditor)
        {
            // The third column of localToWorldMatrix is the transform's local z axis in world
            // space. Normalizing drops the scale and leaves the forward direction.
            Vector3 at = new Vector3(transform.localToWorldMatrix.m02,
                                     transform.localToWorldMatrix.m12,
                                     transform.localToWorldMatrix.m22);
            at.Normalize();


            mConeMaterial.SetVector("_AtVec", new Vector4(at.x, at.y, at.z));
            // With the defaults the cone gets (1, 1, 1, 0.7) and the cap gets (0.7, 0.95, 0, 1).
            mConeMaterial.SetVector("_LenWidAngle", new Vector4(Length, Width, Angle, Length * 0.7f));
            mConeMaterial.SetColor("_Color", Color);

            mEndMaterial.SetVector("_AtVec", new Vector4(at.x, at.y, at.z));
            mEndMaterial.SetVector("_LenWidAngle", new Vector4(Length * 0.7f, Width * Angle * 0.95f, 0, 1.0f));
            mEndMaterial.SetColor("_Color", Color);
        }
    }

    void Initialize()
    {
        if (!mInitialized)
        {
            MeshFilter mesh = this.GetComponent<MeshFilter>();

            // 121 grid vertices and 600 indices (100 quads of two triangles). The cap adds 5
            // vertices and 12 indices, so both submeshes index one vertex buffer of 126.
            const int numVerts = (kNumConeColumns + 1) * (kNumConeRows + 1);
            const int numTris = kNumConeColumns * kNumConeRows * 6;
            const int kExtraVerts = 5;
            const int kExtraTris = 12;

            Vector3[] verts = new Vector3[numVerts + kExtraVerts];
            Vector2[] uvs = new Vector2[numVerts + kExtraVerts];
            int[] tris = new int[numTris];          // 6 indices for each quad
            int[] tris2 = new int[kExtraTris];

            int vertIndex = 0;
            CreateConeMesh(ref vertIndex, mesh, verts, uvs, tris);

            CreateEndMesh(ref vertIndex, mesh, verts, uvs, tris2);


            // In Play mode, mesh and materials return per-object copies. In edit mode the shared
            // asset and materials are written directly, so every user of them sees the change.
            if (Application.isPlaying)
            {
                mesh.mesh.subMeshCount = 2;
                mesh.mesh.vertices = verts;
                mesh.mesh.uv = uvs;
                mesh.mesh.SetTriangles(tris, 0);
                mesh.mesh.SetTriangles(tris2, 1);
                // Set after the triangles, so this fixed 100-unit box around the local origin
                // replaces the bounds fitted to the vertices.
                mesh.mesh.bounds = new Bounds(Vector3.zero, new Vector3(100, 100, 100));
            }
            else
            {
                mesh.sharedMesh.subMeshCount = 2;
                mesh.sharedMesh.vertices = verts;
                mesh.sharedMesh.uv = uvs;
                mesh.sharedMesh.SetTriangles(tris, 0);
                mesh.sharedMesh.SetTriangles(tris2, 1);
                mesh.sharedMesh.bounds = new Bounds(Vector3.zero, new Vector3(100, 100, 100));
            }

            MeshRenderer renderer = gameObject.GetComponent<MeshRenderer>();

            if (Application.isPlaying)
            {
                // Needs a MeshRenderer with at least two materials: index 0 drives the cone and
                // index 1 the cap.
                mConeMaterial = renderer.materials[0];
                mEndMaterial = renderer.materials[1];
            }
            else
            {
                mConeMaterial = renderer.sharedMaterials[0];
                mEndMaterial = renderer.sharedMaterials[1];
            }

            Vector3 at = new Vector3(transform.localToWorldMatrix.m02,
                                     transform.localToWorldMatrix.m12,
                                     transform.localToWorldMatrix.m22);
            at.Normalize();


            mConeMaterial.SetVector("_AtVec", new Vector4(at.x, at.y, at.z));
            mConeMaterial.SetVector("_LenWidAngle", new Vector4(Length, Width, Angle, Length * 0.7f));
            mConeMaterial.SetColor("_Color", Color);

            mEndMaterial.SetVector("_AtVec", new Vector4(at.x, at.y, at.z));
            mEndMaterial.SetVector("_LenWidAngle", new Vector4(Length * 0.7f, Width * Angle * 0.95f, 0, 1.0f));
            mEndMaterial.SetColor("_Color", Color);

            mInitialized = true;
        }
    }

    void CreateConeMesh(ref int vertIndex, MeshFilter mesh, Vector3[] verts, Vector2[] uvs, int[] tris)
    {
        float yDelt = 1.0f / kNumConeRows;
        float xDelt = 2.0f / kNumConeColumns;
        float uDelt = 1.0f / kNumConeColumns;
        float vDelt = 1.0f / kNumConeRows;

        float yPos = 0.0f;
        float x;
        float u;
        float v = 0.0f;

        for (int j = 0; j <= kNumConeRows; ++j)
        {
            x = -1.0f;
            u = 0.0f;
            for (int i = 0; i <= kNumConeColumns; ++i)
            {
                // x runs from -1 to 1 in steps of 0.2 and y from 0 to 1 in steps of 0.1. z equals
                // y, so the grid is a sheet tilted 45 degrees, with UVs spanning 0..1.
                verts[vertIndex] = new Vector3(x, yPos, yPos);
                uvs[vertIndex++] = new Vector2(u, v);
                x = x + xDelt;
                u = u + uDelt;
            }
            yPos = yPos + yDelt;
            v = v + vDelt;
        }

        int triIndex = 0;
        for (int j = 0; j < kNumConeRows; ++j)
        {
            for (int i = 0; i < kNumConeColumns; ++i)
            {
                // For the quad at column i and row j, with a = j*11 + i, the triangles are (a+1,
                // a, a+12) and (a+12, a, a+11). For i = j = 0 that gives (1, 0, 12) and (12, 0,
                // 11).
                tris[triIndex++] = ((j) * (kNumConeColumns + 1) + i + 1);       // tri 1 (bottom-right)
                tris[triIndex++] = (j * (kNumConeColumns + 1) + i);
                tris[triIndex++] = ((j + 1) * (kNumConeColumns + 1) + i + 1);

                tris[triIndex++] = ((j + 1) * (kNumConeColumns + 1) + i + 1);   // tri 2 (top-left)
                tris[triIndex++] = ((j) * (kNumConeColumns + 1) + i);
                tris[triIndex++] = ((j + 1) * (kNumConeColumns + 1) + (i));
            }
        }
    }

    void CreateEndMesh(ref int vertIndex, MeshFilter mesh, Vector3[] verts, Vector2[] uvs, int[] tris)
    {
        int start = vertIndex;
        verts[vertIndex] = new Vector3(1, 0, -1);
        uvs[vertIndex++] = new Vector2(1, 0);
        verts[vertIndex] = new Vector3(0, -1, -1);
        uvs[vertIndex++] = new Vector2(0, 0);
        verts[vertIndex] = new Vector3(0, 0, 0);
        uvs[vertIndex++] = new Vector2(0.5f, 0.5f);
        verts[vertIndex] = new Vector3(-1, 0, -1);
        uvs[vertIndex++] = new Vector2(0, 1);
        verts[vertIndex] = new Vector3(0, 1, -1);
        uvs[vertIndex++] = new Vector2(1, 1);

        // Four triangles share the apex start+2 at the origin and fan out to the four base corners
        // at z = -1, forming a pyramid.
        tris[0] = start;
        tris[1] = start + 1;
        tris[2] = start + 2;
        tris[3] = start + 2;
        tris[4] = start + 1;
        tris[5] = start + 3;
        tris[6] = start + 2;
        tris[7] = start + 3;
        tris[8] = start + 4;
        tris[9] = start + 2;
        tris[10] = start + 4;
        tris[11] = start;
    }
}

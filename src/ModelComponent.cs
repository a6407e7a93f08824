using UnityEngine;

/// <summary>
/// The blade's model: the three part objects stacked under BeyBlade.Blade, the size of the blade
/// and its material brightness, which flashes up and fades back to 1.
/// </summary>
public class ModelComponent
{
    /// <summary>
    /// The parts carry no width, so every blade has the 0.5 radius BladeAttributes gives a
    /// collision radius by default.
    /// </summary>
    private const float k_Radius = 0.5f;

    private BeyBlade mBlade;
    private Transform mTopPiece;
    private Transform mMiddlePiece;
    private Transform mBottomPiece;
    private float mHeight;

    private float mBrightness = 1.0f;
    private float mFlashBrightness = 1.0f;
    private float mFlashTime = 0.0f;
    private float mFlashDuration = 0.0f;

    public Transform TopPiece
    {
        get { return mTopPiece; }
    }

    public Transform MiddlePiece
    {
        get { return mMiddlePiece; }
    }

    public Transform BottomPiece
    {
        get { return mBottomPiece; }
    }

    /// <summary>
    /// From the tip of the bottom part to the top of the top part.
    /// </summary>
    public float Height
    {
        get { return mHeight; }
    }

    public float Radius
    {
        get { return k_Radius; }
    }

    public float Brightness
    {
        get { return mBrightness; }
    }

    /// <summary>
    /// Takes the blade's three part objects and stacks them, tip at the blade's origin.
    /// </summary>
    public void Initialize(BeyBlade blade)
    {
        mBlade = blade;
        mTopPiece = blade.Top.transform;
        mMiddlePiece = blade.Middle.transform;
        mBottomPiece = blade.Bottom.transform;
        Reset();
        mHeight = mTopPiece.localPosition.y + blade.Top.TopBound;
        UpdateEnvMap();
    }

    /// <summary>
    /// Puts the parts back together after a burst and ends any flash.
    /// </summary>
    public void Reset()
    {
        Vector3 topPosition;
        Vector3 middlePosition;
        Vector3 bottomPosition;
        GetPositions(mTopPiece, mMiddlePiece, mBottomPiece, out topPosition, out middlePosition, out bottomPosition);
        Place(mTopPiece, topPosition);
        Place(mMiddlePiece, middlePosition);
        Place(mBottomPiece, bottomPosition);

        mBrightness = 1.0f;
        mFlashDuration = 0.0f;
    }

    public void Update(float dTime)
    {
        if (mFlashTime < mFlashDuration)
        {
            mFlashTime += dTime;
            mBrightness = Mathf.Lerp(mFlashBrightness, 1.0f, mFlashTime / mFlashDuration);
        }
    }

    public void Destroy()
    {
        GameObject.Destroy(mTopPiece.gameObject);
        GameObject.Destroy(mMiddlePiece.gameObject);
        GameObject.Destroy(mBottomPiece.gameObject);
    }

    public Vector3 GetCenterLocationOfPieces()
    {
        return (mTopPiece.position + mMiddlePiece.position + mBottomPiece.position) / 3.0f;
    }

    /// <summary>
    /// Jumps to brightness and fades back to 1 over duration seconds.
    /// </summary>
    public void SetMaterialBrightness(float brightness, float duration)
    {
        mBrightness = brightness;
        mFlashBrightness = brightness;
        mFlashTime = 0.0f;
        mFlashDuration = duration;
    }

    /// <summary>
    /// Gives the parts' materials the current arena's environment map.
    /// </summary>
    public void UpdateEnvMap()
    {
        Cubemap envMap = ArenaManager.Instance.GetArenaDescs()[ArenaManager.Instance.GetCurrentArena()].ArenaEnveMap;
        foreach (Transform piece in new Transform[] { mTopPiece, mMiddlePiece, mBottomPiece })
        {
            MeshRenderer renderer = piece.GetComponent<MeshRenderer>();
            if (renderer != null)
            {
                foreach (Material material in renderer.materials)
                {
                    material.SetTexture("_CubeTex", envMap);
                }
            }
        }
    }

    /// <summary>
    /// Stacks the three parts from their bounds: the bottom part's BottomBound at 0, each part's
    /// BottomBound on the TopBound of the one below.
    /// </summary>
    public static void GetPositions(Transform top, Transform middle, Transform bottom, out Vector3 topPosition, out Vector3 middlePosition, out Vector3 bottomPosition)
    {
        BladePart topPart = top.GetComponent<BladePart>();
        BladePart middlePart = middle.GetComponent<BladePart>();
        BladePart bottomPart = bottom.GetComponent<BladePart>();

        bottomPosition = new Vector3(0.0f, -bottomPart.BottomBound, 0.0f);
        middlePosition = new Vector3(0.0f, bottomPosition.y + bottomPart.TopBound - middlePart.BottomBound, 0.0f);
        topPosition = new Vector3(0.0f, middlePosition.y + middlePart.TopBound - topPart.BottomBound, 0.0f);
    }

    private void Place(Transform piece, Vector3 localPosition)
    {
        piece.SetParent(mBlade.Blade, false);
        piece.localPosition = localPosition;
        piece.localRotation = Quaternion.identity;
    }
}

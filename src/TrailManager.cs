/*
 * Builds fading ribbon trails behind moving transforms using pooled, singly linked lists. The
 * singleton keeps active emitters, unused emitters and a shared free list of points. Each emitter
 * holds its own points newest first, adding one at its transform per 0.02 s of accumulated time
 * and dropping them when they reach its life. Call Initialize to load the prefab before the first
 * CreateEmitter; then, each frame, call Update to age and emit points and UpdateRender to rebuild
 * the world-space meshes. DestroyEmitter only stops emission, and Update recycles the emitter
 * after its last point expires.
 */
using UnityEngine;

public class TrailManager
{
    /// <summary>
    /// Used as a time step in seconds: the interval between emitted points and the divisor that
    /// sizes each emitter's buffers.
    /// </summary>
    private const float kMinPointDist = 0.02f;

    /// <summary>
    /// One sample on a trail: a world position, a unit side direction, an age in seconds, and a
    /// link to the next older point or the next free point.
    /// </summary>
    public class EmitterPoint
    {
        public Vector3 mPos;
        public Vector3 mRight;
        public float mWidth;
        public float mTime;
        public EmitterPoint mNext;
    }

    public class Emitter
    {
        public Transform mTransform;
        public Emitter mNext;
        /// <summary>
        /// True while the emitter still adds points; DestroyEmitter clears it.
        /// </summary>
        public bool mActive;
        /// <summary>
        /// Head of this emitter's chain, newest point first, or null when it is empty.
        /// </summary>
        public EmitterPoint mPoints;

        private Color mStartColor = Color.white;
        private Color mEndColor = Color.white;
        private float mWidth = 0.25f;
        private GameObject mGameObject;
        private MeshFilter mMesh;
        private Vector3[] mPositions;
        private Vector2[] mUvs;
        private Color32[] mColors;
        private int[] mIndicies;

        private float mLife = 1.0f;
        private int mMaxPoints = 10;
        private float mInvLife = 1.0f;
        /// <summary>
        /// Seconds accumulated toward the next point emission.
        /// </summary>
        private float mETime;
        private bool mVerticalTrail;
        private Vector3 mOffset = Vector3.zero;

        //----------------------------------------------------------------------
        public Emitter( GameObject prefab )
        {
            mGameObject = GameObject.Instantiate( prefab ) as GameObject;
            mMesh = mGameObject.GetComponent<MeshFilter>();
            mMesh.sharedMesh = new Mesh();
            // Large bounds until BuildMesh fits them to the trail's vertices.
            mMesh.sharedMesh.bounds = new Bounds( Vector3.zero, new Vector3( 20, 20, 20 ) );

            MeshRenderer renderer = mGameObject.GetComponent<MeshRenderer>();
            renderer.sharedMaterial = Resources.Load<Material>( "VFX/Trails/Trail" );
        }

        //----------------------------------------------------------------------
        public void Initialize( Transform transform, Vector3 offset, float life, float width, bool verticalTrail, Color startColor, Color endColor )
        {
            mTransform = transform;
            mLife = life;
            // A cached reciprocal, so AddPolygon multiplies by it to turn a point's age into a 0
            // to 1 fade.
            mInvLife = 1.0f / mLife;
            mWidth = width;
            mVerticalTrail = verticalTrail;
            mStartColor = startColor;
            mEndColor = endColor;
            mOffset = offset;

            // Capacity is life in 0.02 s steps, rounded; a life of 1 gives 50 points, 200 vertices
            // and 300 indices.
            mMaxPoints = (int)(life / kMinPointDist + 0.5f);
            mPositions = new Vector3[mMaxPoints * 4];
            mUvs = new Vector2[mMaxPoints * 4];
            mColors = new Color32[mMaxPoints * 4];
            mIndicies = new int[mMaxPoints * 6];
            // A reused mesh still holds the last use's triangles, which may index past the new,
            // smaller vertex arrays.
            mMesh.sharedMesh.Clear();

            // Emitters taken from the unused pool arrive with no points, because Disable released
            // their chain when they were pooled.
            mGameObject.SetActive( true );
            mETime = 0.0f;
            mActive = true;
        }

        //----------------------------------------------------------------------
        public void Disable()
        {
            mGameObject.SetActive( false );

            if( mPoints != null )
            {
                // Hands the whole chain back to the shared free list in one call.
                TrailManager.Instance.ReturnEmitterPoints( mPoints );
                mPoints = null;
            }
        }

        //----------------------------------------------------------------------
        public void Update( float dTime )
        {
            mETime += dTime;

            float invLife = 1.0f / mLife;

            EmitterPoint prev = mPoints;
            EmitterPoint point = mPoints;

            //Check for points to timeout
            while( point != null )
            {
                point.mTime += dTime;
                // Points are newest first and all age by the same dTime, so once one has expired
                // every later point has too. The chain is cut there and the whole tail is returned
                // at once.
                if( point.mTime >= mLife )
                {
                    // When the newest point has expired, the whole list goes and the emitter is
                    // left empty.
                    if( point == mPoints )
                    {
                        TrailManager.Instance.ReturnEmitterPoints( point );
                        mPoints = null;
                        point = null;
                    }
                    else
                    {
                        prev.mNext = null;
                        TrailManager.Instance.ReturnEmitterPoints( point );
                        point = null;
                    }
                }
                else
                {
                    prev = point;
                    point = point.mNext;
                }
            }

            // Emits at most one point per call, and subtracting 0.02 carries the remainder
            // forward. At 60 fps the first point appears on the second frame.
            if( mActive && (mETime >= kMinPointDist) )
            {
                EmitterPoint newPoint = TrailManager.Instance.GetEmitterPoint();
                // Positions are stored in world space, with the offset added along world axes.
                newPoint.mPos = mTransform.position + mOffset;

                if( mVerticalTrail )
                {
                    // Vertical trails spread their width along world up.
                    newPoint.mRight = Vector3.up;
                }
                else if( mPoints != null )
                {
                    // This is the direction from the previous newest point. Mapping it to (z, y,
                    // -x) turns it 90° about Y, so movement along +X gives a side vector of (0, 0,
                    // -1).
                    Vector3 dir = newPoint.mPos - mPoints.mPos;
                    float mag = dir.magnitude;
                    if( mag > 0.001f )
                    {
                        mag = 1.0f / mag;
                        dir *= mag;
                        newPoint.mRight = new Vector3( dir.z, dir.y, -dir.x );
                    }
                    else
                    {
                        // A point less than 0.001 units from the last one, like a first point,
                        // gets a zero side vector, so the ribbon narrows to nothing there.
                        newPoint.mRight = Vector3.zero;
                    }
                }
                else
                {
                    newPoint.mRight = Vector3.zero;
                }

                newPoint.mWidth = mWidth;
                newPoint.mTime = 0.0f;
                // Pushed at the head, which keeps the list newest first.
                newPoint.mNext = mPoints;
                mPoints = newPoint;

                mETime -= kMinPointDist;
            }
        }

        //----------------------------------------------------------------------
        public void CleanEmitter()
        {
            if( mPoints != null )
            {
                TrailManager.Instance.ReturnEmitterPoints( mPoints );
                mPoints = null;
            }

            // All-zero indices collapse every triangle onto vertex 0, so the trail disappears at
            // once while the emitter keeps running.
            for( int i = 0; i < mMaxPoints * 6; ++i )
            {
                mIndicies[i] = 0;
            }

            mMesh.sharedMesh.SetIndices( mIndicies, MeshTopology.Triangles, 0 );
        }

        //----------------------------------------------------------------------
        public void BuildMesh()
        {
            int index = 0;
            int vert = 0;

            EmitterPoint point = mPoints;

            // Adds one quad per pair of neighbouring points, newest to oldest, and stops when the
            // index buffer is full.
            while( (point != null) && (point.mNext != null) && (index < mMaxPoints * 6) )
            {
                AddPolygon( ref index, ref vert, point, point.mNext );
                point = point.mNext;
            }

            // Unused slots become degenerate triangles, so quads left over from a longer previous
            // frame are not drawn.
            while( index < mMaxPoints * 6 )
            {
                mIndicies[index++] = 0;
            }

            mMesh.sharedMesh.vertices = mPositions;
            mMesh.sharedMesh.uv = mUvs;
            mMesh.sharedMesh.colors32 = mColors;
            mMesh.sharedMesh.SetIndices( mIndicies, MeshTopology.Triangles, 0 );
            // The vertices are in world space, so the bounds follow them wherever the trail is.
            mMesh.sharedMesh.RecalculateBounds();
        }

        //----------------------------------------------------------------------
        private void AddPolygon( ref int index, ref int vert, EmitterPoint p0, EmitterPoint p1 )
        {
            {
                // Age as a fraction of life, 0 at birth and 1 at expiry; half the width remains at
                // half life.
                float fade0 = p0.mTime * mInvLife;
                float fade1 = p1.mTime * mInvLife;

                // Alpha ramps in over the first 0.2 s of a point's age, so at 0.1 s it is halved.
                float aF0 = Mathf.Min( p0.mTime * 5.0f, 1.0f );
                float aF1 = Mathf.Min( p1.mTime * 5.0f, 1.0f );

                // Vertices vert+0 and vert+1 are p0's left and right edges, and vert+2 and vert+3
                // are p1's; these two triangles cover that quad.
                mIndicies[index++] = vert + 0;
                mIndicies[index++] = vert + 2;
                mIndicies[index++] = vert + 3;

                mIndicies[index++] = vert + 0;
                mIndicies[index++] = vert + 3;
                mIndicies[index++] = vert + 1;

                mPositions[vert] = p0.mPos - p0.mRight * mWidth * (1.0f - fade0);

                Color col = Color.Lerp( mStartColor, mEndColor, fade0 );
                Color32 c32;
                c32.r = (byte)( col.r * 255.0f );
                c32.g = (byte)( col.g * 255.0f );
                c32.b = (byte)( col.b * 255.0f );
                c32.a = (byte)( col.a * 255.0f * aF0 );
                mColors[vert] = c32;

                // U runs across the ribbon and V from p0 to p1, so the texture spans each segment
                // once rather than the whole trail.
                mUvs[vert].x = 0.0f;
                mUvs[vert].y = 0.0f;
                ++vert;

                mPositions[vert] = p0.mPos + p0.mRight * mWidth * (1.0f - fade0);
                mColors[vert] = c32;

                mUvs[vert].x = 1.0f;
                mUvs[vert].y = 0.0f;
                ++vert;

                mPositions[vert] = p1.mPos - p1.mRight * mWidth * (1.0f - fade1);

                col = Color.Lerp( mStartColor, mEndColor, fade1 );
                c32.r = (byte)( col.r * 255.0f );
                c32.g = (byte)( col.g * 255.0f );
                c32.b = (byte)( col.b * 255.0f );
                c32.a = (byte)( col.a * 255.0f * aF1 );
                mColors[vert] = c32;

                mUvs[vert].x = 0.0f;
                mUvs[vert].y = 1.0f;
                ++vert;

                mPositions[vert] = p1.mPos + p1.mRight * mWidth * (1.0f - fade1);
                mColors[vert] = c32;

                mUvs[vert].x = 1.0f;
                mUvs[vert].y = 1.0f;
                ++vert;
            }
        }
    }
    
    private static TrailManager s_Instance;
    /// <summary>
    /// Heads of the active and unused emitter lists, linked through Emitter.mNext.
    /// </summary>
    private Emitter mActiveEmitters;
    private Emitter mUnusedEmitters;
    /// <summary>
    /// Free list of points shared by all emitters.
    /// </summary>
    private EmitterPoint mPoints;

    private GameObject mTrailPrefab;

    //----------------------------------------------------------------------
    public static TrailManager Instance
    {
        get
        {
            if( s_Instance == null )
            {
                s_Instance = new TrailManager();
            }

            return s_Instance;
        }
    }

    //----------------------------------------------------------------------
    public void Initialize()
    {
        mTrailPrefab = Resources.Load<GameObject>( "VFX/Trails/Trail" );
    }

    //----------------------------------------------------------------------
    public void Update( float dTime )
    {
        Emitter e = mActiveEmitters;
        Emitter prev = mActiveEmitters;
        while( e != null )
        {
            // An emitter stays while it still emits or still has points fading; otherwise it is
            // unlinked and pooled.
            if( e.mActive || (e.mPoints != null) )
            {
                e.Update( dTime );
                prev = e;
                e = e.mNext;
            }
            else
            {
                // prev equals e only at the list head, so removal there moves mActiveEmitters
                // instead of relinking prev.
                if( prev == e )
                {
                    mActiveEmitters = mActiveEmitters.mNext;
                    ReturnEmitter( e );
                    prev = e = mActiveEmitters;
                }
                else
                {
                    prev.mNext = e.mNext;
                    ReturnEmitter( e );
                    e = prev.mNext;
                }
            }
        }
    }

    //----------------------------------------------------------------------
    public void UpdateRender()
    {
        // Includes emitters that have stopped emitting but still have fading points.
        Emitter e = mActiveEmitters;
        while( e != null )
        {
            e.BuildMesh();
            e = e.mNext;
        }
    }

    //----------------------------------------------------------------------
    public void CreateEmitter( Transform transform, Vector3 offset, float width, float life, bool verticalTrail, Color startColor, Color endColor )
    {
        Emitter emitter = null;

        // Reuses a pooled emitter and its GameObject before instantiating another copy of the
        // prefab.
        if( mUnusedEmitters != null )
        {
            emitter = mUnusedEmitters;
            mUnusedEmitters = mUnusedEmitters.mNext;
        }
        else
        {
            emitter = new Emitter( mTrailPrefab );
        }

        // This method takes width before life, while Initialize takes life before width.
        emitter.Initialize( transform, offset, life, width, verticalTrail, startColor, endColor );
        // New emitters go to the front, so DestroyEmitter and CleanEmitter find the most recent
        // emitter for a transform first.
        emitter.mNext = mActiveEmitters;
        mActiveEmitters = emitter;
    }

    //----------------------------------------------------------------------
    public void DestroyEmitter( Transform transform )
    {
        Emitter e = mActiveEmitters;
        while( e != null )
        {
            // Only the first match is marked; its points keep fading, and Update recycles it once
            // they are gone.
            if( e.mTransform == transform )
            {
                e.mActive = false;
                break;
            }
            e = e.mNext;
        }
    }

    //----------------------------------------------------------------------
    public void CleanEmitter(Transform transform)
    {
        Emitter e = mActiveEmitters;
        while( e != null )
        {
            if( e.mTransform == transform )
            {
                // Clears the trail at once but leaves the emitter active, so new points start from
                // the transform's current position.
                if( e.mPoints != null )
                {
                    e.CleanEmitter();
                }

                break;
            }
            e = e.mNext;
        }
    }

    //----------------------------------------------------------------------
    public EmitterPoint GetEmitterPoint()
    {
        if( mPoints != null )
        {
            EmitterPoint point = mPoints;
            mPoints = mPoints.mNext;
            return point;
        }

        // A pooled point keeps its old field values, mNext included, so the caller sets every
        // field.
        return new EmitterPoint();
    }

    //----------------------------------------------------------------------
    public void ReturnEmitterPoints( EmitterPoint point )
    {
        // Walks to the chain's tail so the whole chain can be spliced onto the free list. It
        // expects a non-null chain, which every caller checks.
        EmitterPoint end = point;
        while( end.mNext != null )
        {
            end = end.mNext;
        }

        end.mNext = mPoints;
        mPoints = point;
    }

    //----------------------------------------------------------------------
    private void ReturnEmitter( Emitter emitter )
    {
        // Disable hides the object and frees the points; the mesh keeps its data until Initialize
        // clears it on reuse.
        emitter.Disable();
        emitter.mNext = mUnusedEmitters;
        mUnusedEmitters = emitter;
    }
}

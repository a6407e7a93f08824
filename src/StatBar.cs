/*
 * Draws a stat bar from two meshes stretched along X, with lengths given by BaseValue and
 * DiffValue times Scale. A positive diff adds a pulsing green segment after the base. A negative
 * diff shortens the base to BaseValue plus DiffValue and shows the lost part as a pulsing pink
 * segment. A diff within 0.001 of zero hides the segment.
 */
using UnityEngine;

public class StatBar : MonoBehaviour
{
    private const float kFlashSpeed = 6.0f;

    public GameObject	BaseMesh;
    public GameObject	DiffMesh;
    public float		Scale		= 1.0f;
    public float		BaseValue	= 1.0f;
    public float		DiffValue	= 0.0f;

    private float		mAnimTime;

    private MeshRenderer mBaseRenderer;
    private MeshRenderer mDiffRenderer;

    //----------------------------------------------------------------------
    private void Start()
    {
        mBaseRenderer = BaseMesh.GetComponent<MeshRenderer>();
        mDiffRenderer = DiffMesh.GetComponent<MeshRenderer>();

        // .material gives this renderer its own material instance, so the tint does not change
        // other bars.
        mBaseRenderer.material.color = new Color(0.75f, 1.0f, 0.95f, 1.0f);

        // Lays out the bar at once instead of waiting for the first frame.
        Update();
    }

    //----------------------------------------------------------------------
    private void Update()
    {
        // The phase advances 6 radians per second and wraps into 0 to 2π, so an alpha of 0.6 ± 0.4
        // pulses between 0.2 and 1 about once a second.
        mAnimTime += Time.deltaTime * kFlashSpeed;
        while( mAnimTime > 2.0f * Mathf.PI )
        {
            mAnimTime -= 2.0f * Mathf.PI;
        }

        if( DiffValue > 0.001f )
        {
            float baseValue = BaseValue * Scale;

            BaseMesh.transform.localScale = new Vector3( baseValue, 1, 1 );
            // Centring at half the width puts the left edge at x 0 for a one-unit mesh centred on
            // its origin.
            BaseMesh.transform.localPosition = new Vector3( baseValue * 0.5f, 0, 0 );

            float diffValue = DiffValue * Scale;
            DiffMesh.gameObject.SetActive( true );
            DiffMesh.transform.localScale = new Vector3( diffValue, 1, 1 );
            DiffMesh.transform.localPosition = new Vector3( baseValue + diffValue * 0.5f, 0, 0 );

            mDiffRenderer.material.color = new Color( 0.4f, 0.98f, 0.69f, 0.6f + Mathf.Sin( mAnimTime ) * 0.4f );
        }
        else if( DiffValue < -0.001f )
        {
            // With BaseValue 0.6, DiffValue -0.2 and Scale 1, the base spans 0 to 0.4 and the diff
            // 0.4 to 0.6.
            float baseValue = (BaseValue + DiffValue) * Scale;

            BaseMesh.transform.localScale = new Vector3( baseValue, 1, 1 );
            BaseMesh.transform.localPosition = new Vector3( baseValue * 0.5f, 0, 0 );

            float diffValue = -DiffValue * Scale;
            DiffMesh.gameObject.SetActive( true );
            DiffMesh.transform.localScale = new Vector3( diffValue, 1, 1 );
            DiffMesh.transform.localPosition = new Vector3( baseValue + diffValue * 0.5f, 0, 0 );

            mDiffRenderer.material.color = new Color( 0.98f, 0.4f, 0.8f, 0.6f + Mathf.Sin( mAnimTime ) * 0.4f );
        }
        else
        {
            float baseValue = BaseValue * Scale;

            BaseMesh.transform.localScale = new Vector3( baseValue, 1, 1 );
            BaseMesh.transform.localPosition = new Vector3( baseValue * 0.5f, 0, 0 );

            DiffMesh.gameObject.SetActive( false );
        } 
    }
}

/*
 * Animates a shield hit on a projected material. HandleImpact stores the hit direction and starts
 * a hit when none is running. Update then advances the hit from 0 to 1, sets projection matrices,
 * brightness, alpha and scale, and turns the shield along the hit direction. While no hit is
 * running, alpha is held at 0, which hides the shield.
 */
using UnityEngine;

public class ShieldEffect : MonoBehaviour 
{
	/// <summary>
	/// Fraction of the hit animation advanced per second; 0.1 makes a hit last ten seconds.
	/// </summary>
	public float HitAnimSpeed = 0.1f ;
    public float Strength ;
	float time;
	float baseStrength;

	Transform mProjector;

	float mHitAnim = 0.0f;
    private Material mMaterial ;
    private bool mHitActive = false ;

	float mPulseAnim = -3.0f ;
	float mPulseAnimDir = 1.0f ;

    Vector3 mHitDirection ;
	
	public bool IsHitActive()
	{
		return mHitActive;
	}

	void Start ()
	{
        mMaterial = GetComponentInChildren<MeshRenderer>().material ;
		// The first child is the projector whose local pose builds both projection matrices.
		mProjector = this.transform.GetChild (0);
		this.transform.localScale = new Vector3(0.6f,0.6f,0.6f);
	}

	void Update()
	{
		if( mHitActive )
		{
			mHitAnim += HitAnimSpeed * Time.deltaTime;
			if( mHitAnim >= 1.0f )
			{
				mHitAnim = 1f;
				mHitActive = false;
			}
			// Worked example at mHitAnim 0.6: strA is 1.2 and gets capped to 0.95, so sizeMult is
			// 0.2. shieldScale is 0.5, brightness is 0.2 so alpha is 0.8, outRadiusScale is 0.86
			// and the ring scale is 0.65.
			float strA = mHitAnim * 2;
			float outRadiusScale = mHitAnim * mHitAnim;
			outRadiusScale = 0.5f + outRadiusScale * 1f;
			
			float shieldScale = 0f;
			if( mHitAnim >= 0.2f )
				shieldScale = (mHitAnim - 0.2f)*(1.25f);
			
			float brightness = 0f;
			if( mHitAnim >= 0.5f )
				brightness = (mHitAnim - 0.5f)*2f;
			
			if( strA >= 0.95f )
				strA = 0.95f;
			
			float sizeMult = 4f - ( 4f * strA );
			float invMult = 1f-brightness;
		

			// The ring scale grows from 0.6 to 0.65 while shieldScale rises to 0.5, then shrinks
			// by 0.1 per unit beyond that.
			float ringScale = shieldScale * 0.1f + 0.6f;
			if( shieldScale >= 0.5f )
				ringScale = (shieldScale - 0.5f)*(-0.1f)+0.65f;
			

			Matrix4x4 localWorld = Matrix4x4.TRS(mProjector.localPosition, mProjector.localRotation, Vector3.one);
			Matrix4x4 projection = Matrix4x4.Perspective(60f, 1f, 0.1f, 10f);
			Matrix4x4 mat = localWorld * projection ;
			
			mMaterial.SetMatrix ("_ProjMat", mat);
			
			// The ring matrix uses the same projection with the projector scaled by sizeMult,
			// which shrinks from 4 toward 0.2 as the hit progresses.
			localWorld = Matrix4x4.TRS(mProjector.localPosition, mProjector.localRotation, new Vector3(sizeMult,sizeMult,sizeMult) );
			mat = localWorld * projection ;
			mMaterial.SetMatrix ("_RingProjMat", mat);

			mMaterial.SetFloat( "_Brightness", outRadiusScale );
			mMaterial.SetFloat( "_AlphaVal", invMult );

			this.transform.localScale = new Vector3(ringScale,ringScale,ringScale);
            
			UpdateDirection() ;		
		}
		else
		{
            mMaterial.SetFloat("_AlphaVal", 0.0f );
		}		
	}

    private void UpdateDirection()
    {
        Quaternion moveRotation = new Quaternion();

        moveRotation.SetLookRotation(mHitDirection, Vector3.up);

        this.transform.rotation = moveRotation;
    }

	void PlayHit()
	{
		mHitAnim = 0.0f;
		mHitActive = true;
	}

    public void HandleImpact( Vector3 hitDirection )
    {		
		// A new impact is ignored while a hit is still playing.
		if( !mHitActive )
		{
	        mHitDirection = hitDirection ;
	        PlayHit() ;
		}
    }
}

/*
 * Networked Vector3 variable that handles direction and length separately. Interpolation and
 * correction work on unit directions, while length is either blended linearly or kept as it was.
 * Each frame comes from the base class's mUnusedFrames pool when one is free and is only allocated
 * otherwise.
 */
using System;
using UnityEngine;

public class NetworkVaiableDir : NetworkVariableBase {
	
	public class Frame : NetworkVariableBase.BaseFrame
	{
		public Vector3 mValue;
	}
	
	private Vector3 mValue;
	private float mCorrectionRate;

	public NetworkVaiableDir( float correctionRate ) : base()
	{
		mCorrectionRate = correctionRate;
	}

	/// <summary>
	/// Moves currentValue toward the value for frameNum by the mCorrectionRate fraction. With no
	/// frames stored, currentValue comes back unchanged.
	/// </summary>
	public Vector3 GetCorrectedValue( Vector3 currentValue, int frameNum )
	{
		Frame frame = GetInterpolatedFrame( frameNum ) as Frame;
		if ( frame != null )
		{
			return LerpValue( currentValue, frame.mValue, mCorrectionRate);
		}
		else
		{
			return currentValue;
		}
	}
	
	/// <summary>
	/// Returns Vector3.zero when no frame exists to read or interpolate.
	/// </summary>
	public Vector3 GetValue( int frameNum )
	{
		Frame frame = GetInterpolatedFrame( frameNum ) as Frame;
		if ( frame != null )
		{
			return frame.mValue;
		}
		else
		{
			return Vector3.zero;
		}
	}
	
	/// <summary>
	/// Reuses a pooled frame if one exists. AddLocalFrame then stamps it with frameNum and links it
	/// into the list.
	/// </summary>
	public void SetValue( Vector3 value, int frameNum )
	{
		Frame frame;
		if ( mUnusedFrames != null )
		{
			frame = mUnusedFrames as Frame;
			mUnusedFrames = mUnusedFrames.mOlder;
		}
		else
		{
			frame = new Frame();
		}
		frame.mValue = value;
		AddLocalFrame( frame, frameNum );
	}
	
	public override void CreateInterpolatedFrame( ref BaseFrame result, BaseFrame frameOne, BaseFrame frameTwo, float amount )
	{
		if ( result == null )
		{
			if ( mUnusedFrames != null )
			{
				result = mUnusedFrames as Frame;
				mUnusedFrames = mUnusedFrames.mOlder;
			}
			else
			{
				result = new Frame();
			}
		}
		(result as Frame).mValue = LerpValue( (frameOne as Frame).mValue, (frameTwo as Frame).mValue, amount );
	}
	
	public override BaseFrame CreateCorrectionFrame( BaseFrame incorrect, BaseFrame correct )
	{
		Frame frame;
		if ( mUnusedFrames != null )
		{
			frame = mUnusedFrames as Frame;
			mUnusedFrames = mUnusedFrames.mOlder;
		}
		else
		{
			frame = new Frame();
		}
		
		// The correction is a difference of unit vectors, so it carries only a change of
		// direction. For example, correct (0,2,0) and incorrect (3,0,0) give (0,1,0)-(1,0,0) =
		// (-1,1,0).
		Vector3 correctDir = (correct as Frame).mValue.normalized;
		Vector3 incorrectDir = (incorrect as Frame).mValue.normalized;
		frame.mValue = correctDir - incorrectDir;
		return frame;
	}
	
	public override void ApplyCorrection( BaseFrame target, BaseFrame correction )
	{
		Vector3 targetValue = (target as Frame).mValue;
		Vector3 correctionValue = (correction as Frame).mValue;
		
		// Normalizes the target, adds the correction, renormalizes and restores the old length.
		// Continuing the example, (3,0,0) becomes (1,0,0), then (0,1,0) after adding, then
		// (0,3,0). A target shorter than 0.0001 is not divided and stays near zero.
		float magnitude = targetValue.magnitude;
		if ( magnitude > 0.0001f )
		{
			float inverseMag = 1.0f/magnitude;
			targetValue *= inverseMag;
		}
		targetValue += correctionValue;
		targetValue.Normalize();
		targetValue *= magnitude;
		(target as Frame).mValue = targetValue;
		
	}
	
	public override void WriteData( byte[] data, ref int offset, int frameNum )
	{
		Frame frame = GetFrame( frameNum ) as Frame;
		if ( frame != null )
		{
			NetworkMessageBase.WriteVector3( frame.mValue, data, ref offset );
		}
		else
		{
			// If no frame has exactly frameNum, the newest frame's value is written instead.
			NetworkMessageBase.WriteVector3( (mNewestFrame as Frame).mValue, data, ref offset );
		}
	}
	
	public override BaseFrame ReadData( int frameNumber, byte[] data, ref int offset )
	{
		Frame frame;
		if ( mUnusedFrames != null )
		{
			frame = mUnusedFrames as Frame;
			mUnusedFrames = mUnusedFrames.mOlder;
		}
		else
		{
			frame = new Frame();
		}
		// The frame number is set here because this frame has not gone through AddLocalFrame.
		frame.mFrameNumber = frameNumber;
		frame.mValue = NetworkMessageBase.ReadVector3( data, ref offset );
		return frame;
	}
	
	public override int GetDataSize()
	{
		return NetworkMessageBase.FloatSize() * 3;
	}
	
	/// <summary>
	/// Blends direction and length separately. For v0=(2,0,0), v1=(0,4,0) and t=0.5, the unit
	/// vectors blend to (0.5,0.5,0), which normalizes to (0.707,0.707,0), and that is scaled by
	/// lerp(2,4) = 3 to give (2.12,2.12,0).
	/// </summary>
	private Vector3 LerpValue( Vector3 v0, Vector3 v1, float t )
	{
		float v0Mag = v0.magnitude;
		float v1Mag = v1.magnitude;
		if ( v0Mag > 0.0001f )
		{
			float inverseMag = 1.0f/v0Mag;
			v0 *= inverseMag;
		}
		if ( v1Mag > 0.0001f )
		{
			float inverseMag = 1.0f/v1Mag;
			v1 *= inverseMag;
		}
		
		Vector3 outDir = Vector3.Lerp( v0, v1, t );
		outDir.Normalize();
		
		outDir *= Mathf.Lerp( v0Mag, v1Mag, t );
		return outDir;
	}
}

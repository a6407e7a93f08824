/*
 * Networked Vector3 variable that blends component-wise. Interpolation is a plain linear blend. A
 * correction is the difference between the authoritative and predicted values, and it is added as
 * is. Frames are taken from the base class's unused-frame pool before any new ones are allocated.
 */
using UnityEngine;

public class NetworkVaiableVector3 : NetworkVariableBase
{
	public class Frame : NetworkVariableBase.BaseFrame
	{
		public Vector3 mValue;
	}

	private Vector3 mValue;
	private float mCorrectionRate;

	public NetworkVaiableVector3( float correctionRate ) :
		base()
	{
		mCorrectionRate = correctionRate;
	}

	/// <summary>
	/// With a rate of 0.1, a current value of (0,0,0) and a frame value of (10,0,0), the result is
	/// (1,0,0).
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
		// Adding this offset to the incorrect frame yields exactly the correct value. The same
		// offset shifts any later predicted frames it is applied to.
		frame.mValue = (correct as Frame).mValue - (incorrect as Frame).mValue;
		return frame;
	}

	public override void ApplyCorrection( BaseFrame target, BaseFrame correction )
	{
		(target as Frame).mValue += (correction as Frame).mValue;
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
			// Falls back to the newest frame's value when frameNum has no exact frame.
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
		// Three floats, matching the single Vector3 written per frame.
		return NetworkMessageBase.FloatSize() * 3;
	}

	private Vector3 LerpValue( Vector3 v0, Vector3 v1, float t )
	{
		return Vector3.Lerp( v0, v1, t );
	}
}

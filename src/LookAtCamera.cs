/*
 * Holds the camera at the fixed position from SetParams and aims it at the second parameter, or at
 * mTarget0 when every axis of that parameter is within 0.001 of zero.
 */
using UnityEngine;

public class LookAtCamera : BaseCamera
{
	Vector3 mPos;
	Vector3 mAt;
	
	bool mUseAt;
	
	public LookAtCamera () 
	{
	
	}

    public override void SetParams(Vector3 vParam1, Vector3 vParam2)
    {
        mPos = vParam1;
        mAt = vParam2;

		if (Mathf.Abs(mAt.x) > 0.001f || Mathf.Abs(mAt.y) > 0.001f || Mathf.Abs(mAt.z) > 0.001f)
		{
			mUseAt = true;
		}
		else
		{
			mUseAt = false;
		}
    }

	public override void GetPositionAndRotation(float dTime, ref Vector3 pos, ref Quaternion rotation, ref float roll) 
	{
		Vector3 at;
		if (mUseAt)
		{
			at = mAt;
		}
		else
		{
			at = mTarget0.position;
		}

		pos = mPos;
        roll = mRoll;

		if (pos == at)
		{
			// Equal points give no look direction, so at is moved one unit along z.
			at.z += 1;
		}
        rotation = ConvertAtToQuaternion(pos, at);
	}
}

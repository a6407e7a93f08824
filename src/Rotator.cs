/*
 * Spins Target, or its own transform if Target is unset, about its local Y axis at Speed degrees
 * per second, replacing its whole local rotation every frame.
 */
using UnityEngine;

public class Rotator : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		mCurrentRotation = 0.0f;

		mRotQuat = new Quaternion();
		mRotVec  = new Vector3();

		if (Target == null)
		{
			Target = transform;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		mCurrentRotation += Speed * Time.deltaTime;
		
		// The angle is wrapped back once it passes ±360 in the direction of spin.
		if (Speed < 0.0f)
		{
			while(mCurrentRotation < -360.0f)
			{
				mCurrentRotation += 360.0f;
			}
		}
		else
		{
			while(mCurrentRotation > 360.0f)
			{
				mCurrentRotation -= 360.0f;
			}
		}
		
		mRotVec.y = mCurrentRotation;

		mRotQuat.eulerAngles = mRotVec;
		
		Target.localRotation = mRotQuat;
	}
	
	public Transform Target;
	public float Speed = 360;

	private float mCurrentRotation;
	private Quaternion mRotQuat;
	private Vector3 mRotVec;
}

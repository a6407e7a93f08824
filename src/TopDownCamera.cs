/*
 * Stores the first parameter's y as height when parameters are set.
 */
using UnityEngine;

public class TopDownCamera : BaseCamera
{
	float height;
	
	public TopDownCamera()
	{
	}
	
	public override void SetParams(Vector3 vParam1, Vector3 vParam2)
	{
		height = vParam1.y;
	}
}

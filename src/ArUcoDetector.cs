using System.Collections.Generic;
using OpenCVForUnity;

/// <summary>
/// Finds the one square marker in a camera image and reads its id.
/// </summary>
public class ArUcoDetector
{
	public List<ArUcoMarker> detectMarkers(Mat image)
	{
		throw new System.NotImplementedException();
	}
}

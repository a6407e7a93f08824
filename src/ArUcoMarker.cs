/// <summary>
/// One marker found by ArUcoDetector; id is its code in the original ArUco dictionary, 0..1023.
/// </summary>
public class ArUcoMarker
{
	public int id;
}

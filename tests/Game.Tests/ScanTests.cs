using System.Collections.Generic;
using OpenCVForUnity;
using Xunit;

/// <summary>
/// Reading the marker that the scan screen sees in the centre square of the camera picture.
/// </summary>
public class ScanTests
{
	// The tutorial's starter blade (ChooseBladesState.cs:97); its marker carries id 1002 - 1.
	const int ConfigurationId = 1002;
	const int Size = 160, Cell = 12;

	// The original ArUco words for the id bits 00, 01, 10, 11.
	static readonly string[] Words = { "10000", "10111", "01001", "01110" };

	[Fact]
	public void MarkerTurnedByAQuarterDecodesToItsConfiguration()
	{
		List<ArUcoMarker> markers = new ArUcoDetector().detectMarkers(Frame(Marker(ConfigurationId - 1), 1));

		Assert.Single(markers);
		Assert.Equal(ConfigurationId, markers[0].id + 1);
	}

	[Fact]
	public void FrameWithoutMarkerOrWithBrokenMarkerGivesNone()
	{
		bool[,] broken = Marker(ConfigurationId - 1);
		broken[3, 2] = !broken[3, 2];

		Assert.Empty(new ArUcoDetector().detectMarkers(Frame(null, 0)));
		Assert.Empty(new ArUcoDetector().detectMarkers(Frame(broken, 0)));
	}

	// 7 x 7 cells, true for black: a black frame around five rows of two id bits each, highest first.
	static bool[,] Marker(int id)
	{
		bool[,] black = new bool[7, 7];
		for (int i = 0; i < 7; i++)
			for (int j = 0; j < 7; j++)
				black[i, j] = i == 0 || j == 0 || i == 6 || j == 6 || Words[(id >> (2 * (5 - i))) & 3][j - 1] == '0';
		return black;
	}

	// A white centre square with the marker, turned clockwise quarterTurns times, drawn off centre.
	static Mat Frame(bool[,] marker, int quarterTurns)
	{
		Mat frame = new Mat(Size, Size, CvType.CV_8UC4);
		byte[] pixels = new byte[Size * Size * 4];
		for (int y = 0; y < Size; y++)
		{
			for (int x = 0; x < Size; x++)
			{
				int i = (y - 30) / Cell, j = (x - 45) / Cell;
				for (int t = 0; t < quarterTurns; t++)
				{
					int k = i;
					i = 6 - j;
					j = k;
				}
				bool black = marker != null && y >= 30 && x >= 45 && i >= 0 && j >= 0 && i < 7 && j < 7 && marker[i, j];
				for (int c = 0; c < 4; c++)
					pixels[(y * Size + x) * 4 + c] = (byte)(black && c < 3 ? 20 : 235);
			}
		}
		frame.put(0, 0, pixels);
		return frame;
	}
}

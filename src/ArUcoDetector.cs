using System.Collections.Generic;
using OpenCVForUnity;
using UnityEngine;

/// <summary>
/// Finds markers of the original ArUco dictionary in a camera image: a black square with white all
/// round it, 7 x 7 cells, a black frame around 5 x 5 data bits (a white cell is 1).
/// </summary>
public class ArUcoDetector
{
	/// <summary>
	/// The five-bit word a data row holds, indexed by the two id bits it carries.
	/// </summary>
	private static readonly int[] k_Words = { 0x10, 0x17, 0x09, 0x0E };

	/// <summary>
	/// Thresholds the image halfway between its darkest and lightest pixel, then tries every black
	/// region that does not touch the image's edge as a marker; those that decode are returned.
	/// </summary>
	public List<ArUcoMarker> detectMarkers(Mat image)
	{
		int rows = image.rows(), cols = image.cols(), ch = image.channels();
		byte[] data = new byte[rows * cols * ch];
		image.get(0, 0, data);

		int[] grey = new int[rows * cols];
		int min = int.MaxValue, max = int.MinValue;
		for (int i = 0; i < grey.Length; i++)
		{
			for (int c = 0; c < Mathf.Min(ch, 3); c++)
				grey[i] += data[i * ch + c];
			min = Mathf.Min(min, grey[i]);
			max = Mathf.Max(max, grey[i]);
		}
		bool[] black = new bool[grey.Length];
		for (int i = 0; i < grey.Length; i++)
			black[i] = grey[i] < (min + max) / 2;

		List<ArUcoMarker> markers = new List<ArUcoMarker>();
		bool[] done = new bool[grey.Length];
		int[] steps = { -1, 1, -cols, cols };
		for (int start = 0; start < grey.Length; start++)
		{
			if (!black[start] || done[start])
				continue;

			// Flood fill of the region; one that reaches the image's edge has no white border.
			List<int> region = new List<int> { start };
			done[start] = true;
			bool edge = false;
			for (int k = 0; k < region.Count; k++)
			{
				int p = region[k], x = p % cols, y = p / cols;
				if (x == 0 || y == 0 || x == cols - 1 || y == rows - 1)
				{
					edge = true;
					continue;
				}
				foreach (int s in steps)
				{
					if (black[p + s] && !done[p + s])
					{
						done[p + s] = true;
						region.Add(p + s);
					}
				}
			}

			int id = edge ? -1 : Decode(region, black, cols);
			if (id >= 0)
				markers.Add(new ArUcoMarker { id = id });
		}
		return markers;
	}

	/// <summary>
	/// Finds the region's four corners, samples the centres of its 7 x 7 cells and reads the id, or
	/// returns -1 when the frame is not all black or no rotation gives four valid words per row.
	/// </summary>
	private int Decode(List<int> region, bool[] black, int cols)
	{
		Vector2 centre = Vector2.zero;
		foreach (int p in region)
			centre += Pixel(p, cols);
		centre /= region.Count;

		// One corner is the point farthest from the centre, the opposite one the point farthest
		// from it; the other two lie farthest on either side of that diagonal.
		Vector2 a = Farthest(region, cols, centre);
		Vector2 c = Farthest(region, cols, a);
		Vector2 b = a, d = a;
		float bSide = 0, dSide = 0;
		foreach (int p in region)
		{
			Vector2 q = Pixel(p, cols);
			float side = (c.x - a.x) * (q.y - a.y) - (c.y - a.y) * (q.x - a.x);
			if (side > bSide) { bSide = side; b = q; }
			if (side < dSide) { dSide = side; d = q; }
		}

		// Rows run down the image, so a, d, c, b go clockwise on screen: the grid's corners
		// (0,0), (0,7), (7,7), (7,0) in some rotation.
		int[,] bits = new int[5, 5];
		for (int i = 0; i < 7; i++)
		{
			for (int j = 0; j < 7; j++)
			{
				float u = (j + 0.5f) / 7f, v = (i + 0.5f) / 7f;
				Vector2 q = (1 - u) * (1 - v) * a + u * (1 - v) * d + u * v * c + (1 - u) * v * b;
				bool cell = black[Mathf.RoundToInt(q.y) * cols + Mathf.RoundToInt(q.x)];
				if (i == 0 || j == 0 || i == 6 || j == 6)
				{
					if (!cell)
						return -1;
				}
				else
				{
					bits[i - 1, j - 1] = cell ? 0 : 1;
				}
			}
		}

		for (int rotation = 0; rotation < 4; rotation++)
		{
			int id = 0;
			for (int r = 0; r < 5 && id >= 0; r++)
			{
				int word = 0;
				for (int k = 0; k < 5; k++)
					word = (word << 1) | bits[r, k];
				int value = System.Array.IndexOf(k_Words, word);
				id = value < 0 ? -1 : (id << 2) | value;
			}
			if (id >= 0)
				return id;

			int[,] turned = new int[5, 5];
			for (int r = 0; r < 5; r++)
				for (int k = 0; k < 5; k++)
					turned[r, k] = bits[4 - k, r];
			bits = turned;
		}
		return -1;
	}

	private static Vector2 Pixel(int p, int cols)
	{
		return new Vector2(p % cols, p / cols);
	}

	private static Vector2 Farthest(List<int> region, int cols, Vector2 from)
	{
		Vector2 best = from;
		foreach (int p in region)
		{
			if ((Pixel(p, cols) - from).sqrMagnitude > (best - from).sqrMagnitude)
				best = Pixel(p, cols);
		}
		return best;
	}
}

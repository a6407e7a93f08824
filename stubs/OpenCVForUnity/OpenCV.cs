// Stand-in for OpenCV for Unity (Enox Software), the wrapper around the OpenCV image library that the
// game's scan screen uses to look for ArUco markers in the camera picture. A small replacement written
// from the callers: a Mat of 8-bit channels (the callers make CV_8UC4) over a byte buffer with
// sub-matrix views, pixel access and the camera copy.
using System;
using UnityEngine;

namespace OpenCVForUnity
{
    public static class CvType
    {
        public const int CV_8UC4 = 24;

        public static int channels(int type) { return (type >> 3) + 1; }
    }

    public class Mat
    {
        byte[] mData;
        int mOffset, mStep, mRows, mCols, mType;

        public Mat() { }
        public Mat(int rows, int cols, int type)
        {
            if (rows < 0 || cols < 0) throw new ArgumentException("negative size");
            mRows = rows; mCols = cols; mType = type;
            mStep = cols * CvType.channels(type);
            mData = new byte[rows * mStep];
        }

        public int rows() { return mRows; }
        public int cols() { return mCols; }
        public int channels() { return CvType.channels(mType); }

        public Mat submat(int rowStart, int rowEnd, int colStart, int colEnd)
        {
            if (mData == null) throw new InvalidOperationException("the Mat was released");
            if (rowStart < 0 || rowEnd > mRows || rowStart > rowEnd || colStart < 0 || colEnd > mCols || colStart > colEnd)
                throw new ArgumentException("submat out of range: rows " + rowStart + ".." + rowEnd + " of " + mRows + ", cols " + colStart + ".." + colEnd + " of " + mCols);
            return new Mat
            {
                mData = mData, mStep = mStep, mType = mType, mRows = rowEnd - rowStart, mCols = colEnd - colStart,
                mOffset = mOffset + rowStart * mStep + colStart * channels()
            };
        }

        public void release() { mData = null; mRows = mCols = 0; mOffset = mStep = 0; }

        // Reads data.Length bytes from (row, col) on, along the row and on into the next rows, as OpenCV does.
        public int get(int row, int col, byte[] data) { return Copy(row, col, data, false); }
        public int put(int row, int col, params byte[] data) { return Copy(row, col, data, true); }

        int Copy(int row, int col, byte[] data, bool write)
        {
            if (mData == null) throw new InvalidOperationException("the Mat was released");
            if (row < 0 || row >= mRows || col < 0 || col >= mCols) throw new ArgumentException("(" + row + ", " + col + ") is outside the " + mRows + "x" + mCols + " Mat");
            int elem = channels(), rowBytes = mCols * elem;
            int done = 0, x = col * elem;
            for (int r = row; r < mRows && done < data.Length; r++, x = 0)
            {
                int n = Math.Min(rowBytes - x, data.Length - done);
                if (write) Buffer.BlockCopy(data, done, mData, mOffset + r * mStep + x, n);
                else Buffer.BlockCopy(mData, mOffset + r * mStep + x, data, done, n);
                done += n;
            }
            return done;
        }
    }

    public static class Utils
    {
        // Unity's pixels run bottom row first; the Mat's row 0 is the top of the picture. The Mat is RGBA.
        public static void webCamTextureToMat(WebCamTexture webCamTexture, Mat mat, Color32[] bufferColors = null)
        {
            int w = webCamTexture.width, h = webCamTexture.height;
            if (mat.rows() != h || mat.cols() != w) throw new ArgumentException("the Mat is " + mat.rows() + "x" + mat.cols() + ", the camera " + h + "x" + w);
            if (bufferColors == null || bufferColors.Length != w * h) bufferColors = new Color32[w * h];
            bufferColors = webCamTexture.GetPixels32(bufferColors);
            byte[] row = new byte[w * 4];
            for (int r = 0; r < h; r++)
            {
                int src = (h - 1 - r) * w;
                for (int c = 0; c < w; c++)
                {
                    Color32 p = bufferColors[src + c];
                    row[c * 4] = p.r; row[c * 4 + 1] = p.g; row[c * 4 + 2] = p.b; row[c * 4 + 3] = p.a;
                }
                mat.put(r, 0, row);
            }
        }
    }
}

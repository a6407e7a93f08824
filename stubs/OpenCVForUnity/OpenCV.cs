// Stand-in for OpenCV for Unity (Enox Software), the wrapper around the OpenCV image library that the
// game's scan screen uses to look for ArUco markers in the camera picture. A small replacement written
// from the callers: a Mat over a byte buffer with sub-matrix views, pixel access and the camera copy.
using System;
using UnityEngine;

namespace OpenCVForUnity
{
    public static class CvType
    {
        public const int CV_8U = 0, CV_8S = 1, CV_16U = 2, CV_16S = 3, CV_32S = 4, CV_32F = 5, CV_64F = 6;
        public const int CV_8UC1 = 0, CV_8UC2 = 8, CV_8UC3 = 16, CV_8UC4 = 24;

        public static int makeType(int depth, int channels) { return (depth & 7) + ((channels - 1) << 3); }
        public static int channels(int type) { return (type >> 3) + 1; }
        public static int depth(int type) { return type & 7; }
        public static int ELEM_SIZE(int type)
        {
            int d = depth(type);
            return channels(type) * (d <= CV_8S ? 1 : d <= CV_16S ? 2 : d <= CV_32F ? 4 : 8);
        }
    }

    public class Mat : IDisposable
    {
        byte[] mData;
        int mOffset, mStep, mRows, mCols, mType;

        public Mat() { }
        public Mat(int rows, int cols, int type)
        {
            if (rows < 0 || cols < 0) throw new ArgumentException("negative size");
            mRows = rows; mCols = cols; mType = type;
            mStep = cols * CvType.ELEM_SIZE(type);
            mData = new byte[rows * mStep];
        }

        public int rows() { return mRows; }
        public int cols() { return mCols; }
        public int width() { return mCols; }
        public int height() { return mRows; }
        public int type() { return mType; }
        public int channels() { return CvType.channels(mType); }
        public int depth() { return CvType.depth(mType); }
        public long elemSize() { return CvType.ELEM_SIZE(mType); }
        public long total() { return (long)mRows * mCols; }
        public bool empty() { return mData == null || mRows == 0 || mCols == 0; }
        public bool isContinuous() { return mStep == mCols * CvType.ELEM_SIZE(mType) || mRows <= 1; }
        public bool isSubmatrix() { return mData != null && mRows * mStep != mData.Length; }

        public Mat submat(int rowStart, int rowEnd, int colStart, int colEnd)
        {
            if (mData == null) throw new InvalidOperationException("the Mat was released");
            if (rowStart < 0 || rowEnd > mRows || rowStart > rowEnd || colStart < 0 || colEnd > mCols || colStart > colEnd)
                throw new ArgumentException("submat out of range: rows " + rowStart + ".." + rowEnd + " of " + mRows + ", cols " + colStart + ".." + colEnd + " of " + mCols);
            return new Mat
            {
                mData = mData, mStep = mStep, mType = mType, mRows = rowEnd - rowStart, mCols = colEnd - colStart,
                mOffset = mOffset + rowStart * mStep + colStart * CvType.ELEM_SIZE(mType)
            };
        }

        public Mat clone()
        {
            Mat m = new Mat(mRows, mCols, mType);
            copyTo(m);
            return m;
        }

        public void copyTo(Mat m)
        {
            if (m.mRows != mRows || m.mCols != mCols || m.mType != mType) { m.mRows = mRows; m.mCols = mCols; m.mType = mType; m.mStep = mCols * CvType.ELEM_SIZE(mType); m.mOffset = 0; m.mData = new byte[mRows * m.mStep]; }
            int n = mCols * CvType.ELEM_SIZE(mType);
            for (int r = 0; r < mRows; r++) Buffer.BlockCopy(mData, mOffset + r * mStep, m.mData, m.mOffset + r * m.mStep, n);
        }

        public void release() { mData = null; mRows = mCols = 0; mOffset = mStep = 0; }
        public void Dispose() { release(); }

        // Reads data.Length bytes from (row, col) on, along the row and on into the next rows, as OpenCV does.
        public int get(int row, int col, byte[] data) { return Copy(row, col, data, false); }
        public int put(int row, int col, params byte[] data) { return Copy(row, col, data, true); }

        public double[] get(int row, int col)
        {
            if (row < 0 || row >= mRows || col < 0 || col >= mCols || mData == null) return null;
            byte[] px = new byte[channels()];
            Copy(row, col, px, false);
            return Array.ConvertAll(px, b => (double)b);
        }

        int Copy(int row, int col, byte[] data, bool write)
        {
            if (mData == null) throw new InvalidOperationException("the Mat was released");
            if (CvType.depth(mType) > CvType.CV_8S) throw new NotSupportedException("only 8-bit Mats take byte[]");
            if (row < 0 || row >= mRows || col < 0 || col >= mCols) throw new ArgumentException("(" + row + ", " + col + ") is outside the " + mRows + "x" + mCols + " Mat");
            int elem = CvType.ELEM_SIZE(mType), rowBytes = mCols * elem;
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

        public override string ToString() { return "Mat [ " + mRows + "*" + mCols + "*CV_8UC" + channels() + (isSubmatrix() ? ", isSubmat" : "") + " ]"; }
    }

    public static class Utils
    {
        // Unity's pixels run bottom row first; the Mat's row 0 is the top of the picture.
        public static void webCamTextureToMat(WebCamTexture webCamTexture, Mat mat, Color32[] bufferColors = null)
        {
            int w = webCamTexture.width, h = webCamTexture.height;
            if (mat.rows() != h || mat.cols() != w) throw new ArgumentException("the Mat is " + mat.rows() + "x" + mat.cols() + ", the camera " + h + "x" + w);
            if (bufferColors == null || bufferColors.Length != w * h) bufferColors = new Color32[w * h];
            bufferColors = webCamTexture.GetPixels32(bufferColors);
            int ch = mat.channels();
            byte[] row = new byte[w * ch];
            for (int r = 0; r < h; r++)
            {
                int src = (h - 1 - r) * w;
                for (int c = 0; c < w; c++)
                {
                    Color32 p = bufferColors[src + c];
                    int i = c * ch;
                    if (ch == 1) row[i] = (byte)Math.Round(0.299 * p.r + 0.587 * p.g + 0.114 * p.b);
                    else
                    {
                        row[i] = p.r; row[i + 1] = p.g;
                        if (ch > 2) row[i + 2] = p.b;
                        if (ch > 3) row[i + 3] = p.a;
                    }
                }
                mat.put(r, 0, row);
            }
        }
    }
}

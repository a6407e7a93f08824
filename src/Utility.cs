using System.IO;
using System.Text;
using UnityEngine;

public class Utility
{
    public static StringBuilder s_StringBuilder = null;
    
    public static void Initialize()
    {
        s_StringBuilder = new StringBuilder(256);
    }
    
    public static void WriteString(BinaryWriter writer, string theString)
    {
        byte[] writeBuffer = Encoding.UTF8.GetBytes(theString);
        // The length goes out as one byte, so it must not pass 255 bytes of UTF-8; a longer string
        // has its prefix wrapped and will not read back.
        writer.Write((byte)writeBuffer.Length);
        writer.Write(writeBuffer);
    }

    public static string ReadString(BinaryReader reader)
    {
        // Reads the single length byte written by WriteString, so the result holds 0 to 255 bytes.
        int len = reader.ReadByte();
        byte[] readBuffer = reader.ReadBytes(len);
        return Encoding.UTF8.GetString(readBuffer);
    }

    public static bool TestRayVsSphere(Ray ray, Vector3 spherePos, float sphereRadius)
    {
        // b is the projection of m onto the ray direction, which assumes the direction is
        // normalized; c is positive only when the origin lies outside the sphere.
        Vector3 m = ray.origin - spherePos;
        float b = Vector3.Dot(m, ray.direction);
        float c = Vector3.Dot(m, m) - sphereRadius * sphereRadius;

        // Exit if ray's origin outside sphere and ray pointing away from sphere)
        if (c > 0.0f && b > 0.0f)
        {
            return false;
        }

        // A negative discriminant corresponds to ray missing sphere
        float discr = b * b - c;
        if (discr < 0.0f)
        {
            return false;
        }

        // The ray now found to intersect sphere
        return true;
    }
}

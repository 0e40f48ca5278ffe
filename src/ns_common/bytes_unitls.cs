/*
 * Byte-array helpers that join two arrays into a new one and write a ushort as two big-endian
 * bytes.
 */
using System;

namespace ns_common
{
    public class bytes_unitls
    {
        public static byte[] bytes_bind(byte[] a, byte[] b)
        {
            // The result is a new array, so neither input is changed; a null input throws on its
            // Length.
            byte[] result = new byte[a.Length + b.Length];
            Array.Copy(a, 0, result, 0, a.Length);
            Array.Copy(b, 0, result, a.Length, b.Length);
            return result;
        }

        public static byte[] bytes_bind(byte[] a, byte b)
        {
            return bytes_bind(a, new byte[] { b });
        }

        public static byte[] ushortToBytesBigEnd(ushort value)
        {
            // High byte first: 500 (0x01F4) becomes 01 F4.
            return new byte[] { (byte)(value >> 8), (byte)value };
        }
    }
}

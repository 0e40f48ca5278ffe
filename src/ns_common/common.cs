/*
 * Static helpers for UTF-8 encoding, the current Unix time in seconds, AES-ECB encryption with
 * PKCS7 padding, and naming the calling method from the stack trace.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace ns_common
{
    public class common
    {
        public static byte[] GetBytes(string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }

        /// <summary>
        /// 当前Unix时间(秒)
        /// </summary>
        public static int ConvertDateTimeInt()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public static byte[] AES_ECB(byte[] key, byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                // The key must be 16, 24 or 32 bytes long, or this assignment throws.
                aes.Key = key;
                // PKCS7 always adds padding, so 13 bytes encrypt to 16 and 16 bytes encrypt to 32.
                return aes.EncryptEcb(data, PaddingMode.PKCS7);
            }
        }

        /// <summary>
        /// 调用者的 Namespace.Class.Method
        /// </summary>
        public static string GetMethodInfo()
        {
            // Frame 0 is this method itself, so frame 1 is the method that called it.
            MethodBase method = new StackTrace().GetFrame(1).GetMethod();
            return method.DeclaringType.FullName + "." + method.Name;
        }
    }
}

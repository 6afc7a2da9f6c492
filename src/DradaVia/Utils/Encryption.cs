/*
 * Hashes a string to the lower-case hex of its MD5 (of the UTF-8 bytes); used as a key, not to hide
 * anything.
 */
using System.Security.Cryptography;
using System.Text;

namespace DradaVia.Utils
{
    public static class Encryption
    {
        public static string CalculateMD5Hash(string input)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}

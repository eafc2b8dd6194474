using System;
using System.Text;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// The save data's keyed encoding: the key and then the text, as UTF-8 bytes mixed with the key's
    /// bytes, in Base64. The leading key lets Decrypt tell its own output from anything else.
    /// </summary>
    public static class B64X
    {
        public static string Encrypt(string text, string key)
        {
            return Convert.ToBase64String(Mix(Encoding.UTF8.GetBytes(key + text), key));
        }

        /// <summary>
        /// Gives "" for a string that Encrypt did not make under this key.
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            try
            {
                string plain = Encoding.UTF8.GetString(Mix(Convert.FromBase64String(text), key));
                if (plain.StartsWith(key, StringComparison.Ordinal))
                    return plain.Substring(key.Length);
            }
            catch (FormatException)
            {
            }
            return "";
        }

        // Its own inverse: each byte is XORed with a key byte shifted by its position.
        static byte[] Mix(byte[] bytes, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] ^= (byte)(keyBytes[i % keyBytes.Length] + i);
            return bytes;
        }
    }
}

using System.IO;
using System.Security.Cryptography;

namespace RenleNo.Utils.General
{
    /// <summary>
    /// AES with a key derived from the given key text; the file holds the IV and then the cipher
    /// text. Decrypting with another key throws or gives bytes that are not the data.
    /// </summary>
    public static class Encryptor
    {
        private static readonly byte[] Salt = { 0x43, 0x32, 0x43, 0x54, 0x9d, 0x3b, 0x71, 0xe2, 0x05, 0xa8, 0x6c, 0x1f, 0xd4, 0x90, 0x2e, 0x57 };

        private static Aes CreateAes(string key)
        {
            var aes = Aes.Create();
            using (var derivedBytes = new Rfc2898DeriveBytes(key, Salt, 10000))
            {
                aes.Key = derivedBytes.GetBytes(32);
            }
            return aes;
        }

        public static void EncryptToFile(byte[] data, string key, string path)
        {
            using (var aes = CreateAes(key))
            using (var file = File.Create(path))
            {
                aes.GenerateIV();
                file.Write(aes.IV, 0, aes.IV.Length);
                using (var crypto = new CryptoStream(file, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    crypto.Write(data, 0, data.Length);
                }
            }
        }

        public static byte[] DecryptFromFile(string path, string key)
        {
            using (var aes = CreateAes(key))
            using (var file = File.OpenRead(path))
            {
                var iv = new byte[aes.BlockSize / 8];
                if (file.Read(iv, 0, iv.Length) != iv.Length)
                {
                    return null;
                }
                aes.IV = iv;
                using (var crypto = new CryptoStream(file, aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    return crypto.ToByteArray();
                }
            }
        }
    }
}

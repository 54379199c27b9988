/*
 * Implements ITokenEncryptor by passing the token bytes, path and serial directly to the shared
 * Encryptor's file encryption and decryption.
 */
using RenleNo.Utils.General;
using RenleNo.Utils.IO;
using RenleNo.Utils.Logging;

namespace RenleNo.Storage
{
    public class TokenEncryptor : ITokenEncryptor
    {
        public void EncryptTokenToFile(string path, string serial, byte[] tokenBody)
        {
            Encryptor.EncryptToFile(tokenBody, serial, path);
        }

        public byte[] DecryptTokenFromFile(string path, string serial)
        {
            return Encryptor.DecryptFromFile(path, serial);
        }
    }
}

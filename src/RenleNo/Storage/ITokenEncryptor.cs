/*
 * Encrypts token bytes to a file and decrypts them back, with both calls taking a path and a
 * serial. The attributes only silence code-analysis warnings.
 */
namespace RenleNo.Storage
{
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotBeTypeNames", MessageId = "byte")]
    public interface ITokenEncryptor
    {
        void EncryptTokenToFile(string path, string serial, byte[] tokenBody);

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", MessageId = "System.Byte[]")]
        byte[] DecryptTokenFromFile(string path, string serial);
    }
}

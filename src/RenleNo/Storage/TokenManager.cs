/*
 * Owns the stored access token: it fetches the token as a stream wrapper, saves a new stream, or
 * deletes it.
 */
namespace RenleNo.Storage
{
    using System.IO;
    using RenleNo.Library;

    public interface TokenManager
    {
        TokenSettings TokenSettings { get; }
        TokenAsStreamWrapper GetToken(FormPosition callingFormPosition = null);
        void DeleteToken();
        void SaveToken(Stream tokenStream);
    }
}

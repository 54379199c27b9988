/*
 * Builds cloud connections for one CloudType. It obtains a token through a TokenManager, creates a
 * CloudWrapper from a token stream, and refreshes an existing token.
 */
namespace RenleNo.Library
{
    using RenleNo.BLTypes;
    using RenleNo.Storage;

    public interface CloudFactory
    {
        CloudType CloudType { get;}

        TokenAsStreamWrapper GetToken(TokenManager tokenManager, FormPosition callingFormPosition = null);
        CloudWrapper Create(System.IO.Stream tokenStream, TokenManager tokenManager);
        TokenWrapper RefreshToken(TokenBase token, TokenManager tokenManager, FormPosition callingFormPosition = null);
    }
}

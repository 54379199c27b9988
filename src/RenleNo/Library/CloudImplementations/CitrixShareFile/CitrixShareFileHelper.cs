/*
 * Reads the ShareFile OAuth token that the token manager holds. The saved stream is rewound and
 * deserialized into an OAuthToken, and a missing stream gives null instead of a token.
 */
using System;
using ShareFile.Api.Client;
using ShareFile.Api.Client.Security.Authentication.OAuth2;
using RenleNo.Storage;
using RenleNo.Utils;

namespace RenleNo.Library.CloudImplementations.CitrixShareFile
{
    public static class CitrixShareFileHelper
    {
        public static OAuthToken GetOAuthTokenFromTokenManager(TokenManager tokenManager)
        {
            var tokenStream = tokenManager.GetToken().TokenStream;
            if (tokenStream == null)
            {
                return null;
            }
            // Rewinds first because the stream may already have been read or written, and
            // deserializing from its end would fail.
            tokenStream.Position = 0;
            return Tools.DeserializeFromStream<OAuthToken>(tokenStream);
        }

        public static void RefreshToken(TokenManager tokenManager, ShareFileClient client, OAuthService oauthService)
        {
            throw new NotSupportedException("Refreshing a ShareFile token needs the ShareFile SDK.");
        }
    }
}

/*
 * Turns a parsed token-endpoint reply, read dynamically, into a typed token. An error field
 * becomes an AuthenticationException carrying that error. Otherwise access_token and refresh_token
 * are copied, and the optional argument fills in when the reply has no refresh_token.
 */
using Microsoft.CSharp.RuntimeBinder;
using System.Security.Authentication;
using RenleNo.Utils;

namespace RenleNo.Library
{
    public class TokenFactory
    {
        public TToken BuildToken<TToken>(object obj, string refreshToken = null) where TToken : TokenBase, new()
        {
            if (Extensions.HasProperty((dynamic)obj, "error"))
            {
                // OAuth catches this exception type and reports it as an AuthenticationException
                // result.
                throw new AuthenticationException(((dynamic)obj).error);
            }

            // Unlike error and refresh_token, access_token is not probed first. For an
            // ExpandoObject without it, the dynamic read throws RuntimeBinderException.
            var accessToken = (string)((dynamic)obj).access_token;

            string refreshTokenFromTokenObj;

            if (Extensions.HasProperty((dynamic)obj, "refresh_token"))
            {
                refreshTokenFromTokenObj = ((dynamic)obj).refresh_token;
            }
            else
            {
                refreshTokenFromTokenObj = refreshToken;
            }

            return new TToken() { AccessToken = accessToken, RefreshToken = refreshTokenFromTokenObj };
        }
    }
}

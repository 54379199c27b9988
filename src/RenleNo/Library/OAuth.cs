/*
 * Runs the client side of an OAuth authorization-code flow. Authorize builds the consent URL,
 * GetToken exchanges the returned code for a token, and RefreshToken trades a refresh token for a
 * new one. Both token methods form-encode their parameters with the stored key and secret and post
 * them through the injected Web. They parse the JSON reply into an ExpandoObject and pass it to
 * TokenFactory, which builds the typed token. Caught failures at each stage are logged and
 * returned as a TokenWrapper with a null token and a result code instead of being thrown.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Security.Authentication;
using RenleNo.Utils;
using RenleNo.Utils.Web;

namespace RenleNo.Library
{
    public class OAuth
    {
        /// <summary>
        /// Total number of posts GetToken makes, counting the first one; RefreshToken posts only
        /// once.
        /// </summary>
        public const int WebPostStringMaxRetryCount = 7;

        protected ILog _logger;

        private readonly Web web;
        private readonly TokenFactory tokenFactory;

        private readonly string apiKey;
        private readonly string apiSecret;

        public OAuth(Web web, TokenFactory tokenFactory, string apiKey, string apiSecret, ILog logger)
        {
            this.web = web;
            this.tokenFactory = tokenFactory;
            this.apiKey = apiKey;
            this.apiSecret = apiSecret;
            _logger = logger;
        }

        /// <summary>
        /// Appends client_id, redirect_uri, response_type=code and state to authUrl through
        /// BuildGetUrl. uniqueId travels as the OAuth state value, which the server returns with
        /// the redirect.
        /// </summary>
        public string Authorize(string authUrl, string redirectUrl, string uniqueId, string scope = null)
        {
            var data = new Dictionary<string, string>
            {
                {"client_id", apiKey},
                {"redirect_uri", redirectUrl},
                {"response_type", "code"},
                {"state", uniqueId}
            };

            // Scope is optional and is added only when a value is passed.
            if (scope != null)
            {
                data.Add("scope", scope);
            }

            return authUrl.BuildGetUrl(data);
        }

        public TokenWrapper GetToken<TToken>(string tokenUrl, string redirectUrl, string authorizationCode) where TToken : TokenBase, new()
        {
            string formattedData;

            // Any exception while building or encoding the form body is logged and reported as an
            // AuthenticationException result.
            try
            {
                var data = new Dictionary<string, string>();
                data.Add("code", authorizationCode);
                data.Add("client_id", apiKey);
                data.Add("client_secret", apiSecret);
                data.Add("redirect_uri", redirectUrl);
                data.Add("grant_type", "authorization_code");
                formattedData = data.FormatData();
            }
            catch (Exception ex)
            {
                _logger.Log($"GetToken internal error (from {tokenUrl}): {ex.GetType().Name}: {ex.Message}");
                return new TokenWrapper(null, AppOrCloudInitializationResult.AuthenticationException);
            }

            AppOrCloudInitializationResult appOrCloudInitializationResult = AppOrCloudInitializationResult.Ok;
            string result = null;
            int resultAttemptCount = 0;

            // Retries only while PostString returns null. resultAttemptCount is incremented after
            // each post, so the loop stops after seven posts, logged as attempts 0 to 6. The out
            // result left by the last attempt is what a failure reports.
            while (result == null)
            {
                _logger.Log($"GetToken: attempt {resultAttemptCount} to post string to get token from {tokenUrl}");
                result = web.PostString(tokenUrl, formattedData, out appOrCloudInitializationResult);
                if (++resultAttemptCount >= WebPostStringMaxRetryCount)
                {
                    break;
                }
            }

            // Still null after every attempt, so the result code from the final post is passed on.
            if (result == null)
            {
                _logger.Log($"GetToken: could not get from {tokenUrl}");
                return new TokenWrapper(null, appOrCloudInitializationResult);
            }

            ExpandoObjectConverter converter = new ExpandoObjectConverter();
            dynamic obj;
            try
            {
                // Reading the body into an ExpandoObject lets TokenFactory probe its fields
                // dynamically. Malformed JSON becomes an AuthenticationException result.
                obj = JsonConvert.DeserializeObject<ExpandoObject>(result, converter);
            }
            catch (Exception)
            {
                _logger.Log($"GetToken: could not deserialize response from {tokenUrl}");
                return new TokenWrapper(null, AppOrCloudInitializationResult.AuthenticationException);
            }

            try
            {
                // No fallback refresh token is passed, so RefreshToken comes only from the reply's
                // refresh_token field and stays null when that field is absent.
                TToken token = tokenFactory.BuildToken<TToken>(obj);
                _logger.Log($"GetToken: built token from {tokenUrl}");
                return new TokenWrapper(token);
            }
            catch (AuthenticationException)
            {
                // BuildToken throws AuthenticationException when the reply has an error field. The
                // raw reply object is logged for diagnosis.
                ExpandoObject objExpando = (ExpandoObject)obj;

                _logger.Log($"GetToken: could not build token from {objExpando}");
                return new TokenWrapper(null, AppOrCloudInitializationResult.AuthenticationException);
            }
        }

        /// <summary>
        /// Same pipeline as GetToken with the refresh_token grant, except that it posts once and
        /// does not retry.
        /// </summary>
        public TokenWrapper RefreshToken<TToken>(string tokenUrl, string refreshToken) where TToken : TokenBase, new()
        {
            string formattedData;

            try
            {
                var data = new Dictionary<string, string>();
                // A null refreshToken is sent as an empty value instead of failing locally.
                data.Add("refresh_token", refreshToken ?? "");
                data.Add("client_id", apiKey);
                data.Add("client_secret", apiSecret);
                data.Add("grant_type", "refresh_token");
                formattedData = data.FormatData();
            }
            catch (Exception ex)
            {
                _logger.Log($"RefreshToken internal error (from {tokenUrl}): {ex.GetType().Name}: {ex.Message}");
                return new TokenWrapper(null, AppOrCloudInitializationResult.AuthenticationException);
            }

            AppOrCloudInitializationResult appOrCloudInitializationResult;
            // The single post's out result is returned unchanged when no body comes back.
            var result = web.PostString(tokenUrl, formattedData, out appOrCloudInitializationResult);
            if (result == null)
            {
                _logger.Log($"RefreshToken: could not get from {tokenUrl}");
                return new TokenWrapper(null, appOrCloudInitializationResult);
            }

            ExpandoObjectConverter converter = new ExpandoObjectConverter();
            dynamic obj;
            try
            {
                obj = JsonConvert.DeserializeObject<ExpandoObject>(result, converter);
            }
            catch (Exception)
            {
                _logger.Log($"RefreshToken: could not deserialize response from {tokenUrl}");
                return new TokenWrapper(null, AppOrCloudInitializationResult.AuthenticationException);
            }

            try
            {
                TToken token = tokenFactory.BuildToken<TToken>(obj);
                _logger.Log($"RefreshToken: built token from {tokenUrl}");
                return new TokenWrapper(token);
            }
            catch (AuthenticationException)
            {
                ExpandoObject objExpando = (ExpandoObject) obj;
                _logger.Log($"RefreshToken: could not build token from {objExpando}");
                return new TokenWrapper(null, AppOrCloudInitializationResult.AuthenticationException);
            }
        }
    }
}

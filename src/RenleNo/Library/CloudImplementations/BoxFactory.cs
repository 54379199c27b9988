/*
 * Builds Box cloud clients through OAuth. GetToken runs the browser sign-in and returns the token
 * serialized to a stream, and Create reads such a stream back into a BoxToken and wraps a BoxCloud
 * around it. RefreshToken renews a token, falling back to a new sign-in when the refresh fails for
 * authentication or corruption reasons. Token streams are read as JSON by DeserializeToken with
 * strict member matching. Every token that RefreshToken obtains is saved through the TokenManager
 * before it is returned.
 */
using RenleNo.BLTypes;
using RenleNo.Library.CloudImplementations.Box;
using RenleNo.Storage;
using RenleNo.Utils;
using RenleNo.Utils.Web;
using System;
using System.IO;
using RenleNo.UsageAnalytics;
using Newtonsoft.Json;

namespace RenleNo.Library.CloudImplementations
{
    /// <summary>
    /// This factory creates BoxCloud objects.
    /// </summary>
    public class BoxFactory : CloudFactory
    {
        #region Constants
        /// <summary>
        /// URL for Box authorization as shown in:
        /// https://docs.box.com/reference#first-step-direct-the-user-to-allow-or-deny-your-application-from-accessing-their-files
        /// </summary>
        private const string AUTH_URL = "https://www.box.com/api/oauth2/authorize";

        /// <summary>
        /// Url for getting new access token:
        /// https://docs.box.com/reference#get-an-access-token
        /// </summary>
        private const string TOKEN_URL = "https://www.box.com/api/oauth2/token";


        #endregion

        #region Private Variables

        /// <summary>
        /// Every method here writes progress lines to it, so the factory needs a non-null logger.
        /// </summary>
        private RenleNo.Utils.ILog _logger;

        /// <summary>
        /// <see cref="Web"/>
        /// </summary>
        private readonly Web web;

        /// <summary>
        /// <see cref="OAuth"/>
        /// </summary>
        private readonly OAuth oAuth;

        /// <summary>
        /// Shows the sign-in page and hands back the code from the callback URL.
        /// </summary>
        private readonly IWebBrowserAuthenticator _webBrowserAuthenticator;
        #endregion

        /// <summary>
        /// <see cref="CloudType"/>
        /// </summary>
        public CloudType CloudType { get { return CloudType.Box; } }

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="web"><see cref="web"/></param>
        /// <param name="oAuth"><see cref="oAuth"/></param>
        public BoxFactory(Web web, OAuth oAuth, IWebBrowserAuthenticator webBrowserAuthenticator, ILog logger)
        {
            // The web instance goes into each BoxCloud that Create builds, and oAuth handles the
            // authorize URL, the code exchange and the refresh calls.
            this.web = web;
            this.oAuth = oAuth;
            _webBrowserAuthenticator = webBrowserAuthenticator;
            this._logger = logger;
        }
        #endregion
        #region Public methods

        /// <summary>
        /// <see cref="CloudFactory.GetToken"/>
        /// </summary>
        public TokenAsStreamWrapper GetToken(TokenManager tokenManager, FormPosition callingFormPosition = null)
        {
            _logger.Log($"BoxFactory.GetToken: calling authorize...");
            // A fresh random GUID per sign-in attempt is passed as the OAuth state value.
            string state = Guid.NewGuid().ToString();
            var url = oAuth.Authorize(AUTH_URL, tokenManager.TokenSettings.CallbackUrl, state, null); // callbackForm not used in both places

            _logger.Log($"BoxFactory.GetToken: call Authorize completed, calling WaitForAuthorization...");

            // The sign-in page answers on the callback URL with a code or an error, in the same
            // form as the Google sign-in; a window closed by the user gives no response.
            var response = _webBrowserAuthenticator.Authorize(url, new GoogleDrive.GoogleDriveAuthResponseCatcher(), new System.Drawing.Size(700, 533));
            // Turns the raw callback response into a result code plus the response that is later
            // exchanged for a token.
            AuthorizationResult auth = new AuthorizationResult(response);

            // Cancel and other non-Ok results both return a wrapper with no stream and the same
            // result code; they differ only in the logged message, so callers tell them apart by
            // the code.
            if (auth.AppOrCloudInitializationResult == AppOrCloudInitializationResult.CancelRequested)
            {
                _logger.Log($"BoxFactory.GetToken: WaitForAuthorization returned cancel request");
                return new TokenAsStreamWrapper( null, auth.AppOrCloudInitializationResult);
            }

            if (auth.AppOrCloudInitializationResult != AppOrCloudInitializationResult.Ok)
            {
                _logger.Log($"BoxFactory.GetToken: WaitForAuthorization returned result code: {auth.AppOrCloudInitializationResult}");
                return new TokenAsStreamWrapper(null, auth.AppOrCloudInitializationResult);
            }

            _logger.Log($"BoxFactory.GetToken: call WaitForAuthorization completed, oAuth.GetToken...");

            // Exchanges the authorization response at the token endpoint for a BoxToken; a null
            // token carries the failure code, which is passed on unchanged.
            var tokenWrapper = oAuth.GetToken<BoxToken>(TOKEN_URL, tokenManager.TokenSettings.CallbackUrl, auth.Response);
            if (tokenWrapper.Token == null)
            {
                _logger.Log($"BoxFactory.GetToken: could not get token: {tokenWrapper.AppOrCloudInitializationResult}");
                return new TokenAsStreamWrapper(null, tokenWrapper.AppOrCloudInitializationResult);
            }

            _logger.Log($"BoxFactory.GetToken: got token");

            // Success returns the token serialized to a stream, the form that Create and
            // DeserializeToken read back.
            return new TokenAsStreamWrapper(tokenWrapper.Token.ToStream());                
        }


        protected BoxToken DeserializeToken(Stream tokenStream)
        {
            _logger.Log($"BoxFactory.DeserializeToken: started...");
            // Rewinds so a stream just written by ToStream or partly read is read from its start;
            // this needs a seekable stream.
            tokenStream.Position = 0;

            // Disposing the StreamReader also closes the underlying stream, so the caller cannot
            // reuse tokenStream after this call.
            using (StreamReader sr = new StreamReader(tokenStream))
            {
                var tokenText = sr.ReadToEnd();
                BoxToken token;
                try
                {
                    // MissingMemberHandling.Error makes any JSON property without a matching
                    // BoxToken member fail, so mismatched content counts as corrupt instead of
                    // loading partly.
                    token = JsonConvert.DeserializeObject<BoxToken>(tokenText, new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Error });
                }
                catch (Exception e)
                {
                    // Any deserialization error becomes null, which Create maps to
                    // TokenIsCorrupted and RefreshToken turns into a TokenIsCorrupted wrapper.
                    _logger.Log($"BoxFactory.DeserializeToken: error deserializing token: {e.GetType().Name} {e.Message}");
                    return null;
                }

                _logger.Log($"BoxFactory.DeserializeToken: done.");
                return token;
            }
        }

        /// <summary>
        /// <see cref="CloudFactory.Create"/>
        /// </summary>
        public CloudWrapper Create(Stream tokenStream,TokenManager tokenManager)
        {
            // Reading consumes and closes tokenStream.
            var token = DeserializeToken(tokenStream);
            if( token == null)
            {
                return new CloudWrapper(null,AppOrCloudInitializationResult.TokenIsCorrupted);
            }
            
            _logger.Log($"BoxFactory.Create: creating BoxCloud...");
            // The BoxCloud gets RefreshToken as a callback so it can renew its token through this
            // factory, together with the TokenManager that a refresh saves into.
            var cloudWrapper = new CloudWrapper(new BoxCloud(web, new BoxCloudResponseParser(), token,tokenManager, 
                RefreshToken,
                _logger));
            _logger.Log($"BoxFactory.Create: done");

            return cloudWrapper;
        }
        #endregion
        #region Private methods

        /// <summary>
        /// <see cref="CloudFactory.RefreshToken"/>
        /// </summary>
        public TokenWrapper RefreshToken( TokenBase token, TokenManager tokenManager, FormPosition callingFormPosition = null )
        {
            _logger.Log($"BoxFactory.RefreshToken: started...");
            // Tries a silent refresh first, using the refresh token stored in the current token.
            TokenWrapper tokenWrapper = oAuth.RefreshToken<BoxToken>(TOKEN_URL, token.RefreshToken);
            _logger.Log($"BoxFactory.RefreshToken: {(tokenWrapper.Token != null ? "got token" : $"could not get token: {tokenWrapper.AppOrCloudInitializationResult}")}");
            if (tokenWrapper.Token == null)
            {
                // Only authentication or corrupted-token failures fall back to an interactive
                // sign-in; any other failure code is returned as is without showing the browser.
                if (tokenWrapper.AppOrCloudInitializationResult == AppOrCloudInitializationResult.AuthenticationException
                    || tokenWrapper.AppOrCloudInitializationResult == AppOrCloudInitializationResult.TokenIsCorrupted)
                {
                    var tsWrapper = this.GetToken(tokenManager, callingFormPosition);
                    if (tsWrapper.TokenStream != null)
                    {
                        // The stream from GetToken is read straight back into a BoxToken; a parse
                        // failure gives a TokenIsCorrupted wrapper and records no sign-in event.
                        var newToken = DeserializeToken(tsWrapper.TokenStream);
                        tokenWrapper = newToken != null ? new TokenWrapper(newToken) : 
                            new TokenWrapper(null, AppOrCloudInitializationResult.TokenIsCorrupted);

                        if (newToken != null)
                            UsageAnalytics.UsageAnalytics.Instance.App_CloudSignIn(CloudType.Box);
                    }
                    else
                    {
                        // Sign-in was cancelled or failed, so the wrapper carries GetToken's
                        // result code, such as CancelRequested.
                        tokenWrapper = new TokenWrapper(null, tsWrapper.AppOrCloudInitializationResult);
                    }
                }
            }
            
            // Both a refreshed token and one from a new sign-in reach this block, and only a
            // non-null token is saved.
            if(tokenWrapper.Token != null)
            {
                // Box doesn't return the RefreshToken (even though it is unchaged), so:
                if (string.IsNullOrEmpty(tokenWrapper.Token.RefreshToken))
                {
                    // Without this copy the saved token would lose the refresh value this method
                    // reads next time; ToStream runs afterwards, so the saved stream includes it.
                    tokenWrapper.Token.RefreshToken = token.RefreshToken;
                }
                tokenManager.SaveToken(tokenWrapper.Token.ToStream());
            }
            return tokenWrapper;
        }
        #endregion

    }
}

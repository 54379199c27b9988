/*
 * Builds OneDriveBusinessCloud instances by turning a stored token or an interactive login into an
 * authenticated SharePoint ClientContext. Create deserializes the saved token stream, and both
 * GetToken and Create hand off to AuthenticateCore, which first tries the token's credentials and
 * otherwise keeps prompting through the login input until credentials work or the user cancels,
 * saving the working token through the TokenManager. The factory keeps the last token manager and
 * token in fields so that Cloud_Unauthorized, subscribed to each created cloud, can authenticate
 * again and give the cloud a new context. Every credential check ends in AuthenticateSP, which
 * runs a query against the user's personal site.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.SharePoint.Client;
using RenleNo.Library.CloudImplementations.OneDrive;
using RenleNo.Utils;
using RenleNo.Utils.Logging;
using RenleNo.BLTypes;
using RenleNo.Library;
using RenleNo.Library.CloudImplementations.Dropbox;
using RenleNo.Library.SkyDriveApi.Objects;
using RenleNo.Storage;
using System.Text.RegularExpressions;
using System.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace RenleNo.Library.CloudImplementations.OneDriveBusiness
{
    public class OneDriveBusinessFactory : CloudFactory
    {
        #region Fields

        private IOneDriveBusinessLoginInputAuthenticator _loginInput;
        private ILog _logger;
        /// <summary>
        /// The token manager from the last GetToken, Create or RefreshToken call, and the token
        /// from the last successful authentication; Cloud_Unauthorized reuses both.
        /// </summary>
        private TokenManager _currTokenManager;
        private OneDriveBusinessToken _currToken;

        #endregion

        #region CloudFactory Members

        public string Username { get; set; }
        public string Password { get; set; }

        public OneDriveBusinessFactory(ILog logger, IOneDriveBusinessLoginInputAuthenticator loginInput)
        {
            _logger = logger;
            _loginInput = loginInput;
        }

        public CloudType CloudType
        {
            get { return CloudType.OneDriveBusiness; }
        }

        /// <summary>
        /// Authenticates the current machine with OneDrive for Business, and returns a saveable token
        /// </summary>
        /// <param name="tokenManager">Token manager used to save the token</param>
        /// <param name="callingFormPosition">Position of the calling form</param>
        /// <returns>An object containing the serialized authentication token</returns>
        public TokenAsStreamWrapper GetToken(TokenManager tokenManager, FormPosition callingFormPosition = null)
        {
            _currTokenManager = tokenManager;

            ClientContext clientContext;
            string libraryUrl;
            string username;
            string password;
            string accountName;
            string companyName;

            // Passing no token skips the saved-credential attempt, so the user is always prompted;
            // on success AuthenticateCore has already saved a token through tokenManager.
            var authenticated = AuthenticateCore(null, tokenManager, out clientContext, out libraryUrl, out username, out password, out accountName, out companyName);
            if (!authenticated)
            {
                // AuthenticateCore returns false only once the login input reports cancellation,
                // so that case ends here with no stream and an AuthenticationException result.
                return new TokenAsStreamWrapper(tokenStream: null, appOrCloudInitializationResult: AppOrCloudInitializationResult.AuthenticationException);
            }

            var token = new OneDriveBusinessToken
                {
                    LibraryURL = libraryUrl,
                    Username = username,
                    Password = password,
                };

            // Builds a fresh token with the same values AuthenticateCore saved and makes it the
            // current token for Cloud_Unauthorized.
            var wrapper = new TokenAsStreamWrapper(token.ToStream());
            _currToken = token;

            return wrapper;
        }

        public CloudWrapper Create(Stream tokenStream, TokenManager tokenManager)
        {
            _currTokenManager = tokenManager;
            
            var logger = LogManager.Logger;
            OneDriveBusinessToken token = null;

            // With no stored token, AuthenticateCore goes straight to the login prompt; a stream
            // that does not deserialize fails at once without prompting.
            if (tokenStream != null)
            {
                token = DeserializeToken(tokenStream);
                if (token == null)
                {
                    return new CloudWrapper(cloud: null, result: AppOrCloudInitializationResult.TokenIsCorrupted);
                }
            }

            var libraryUrl = token != null ? token.LibraryURL : null;
            var username = token != null ? token.Username : null;
            var password = token != null ? token.Password : null;

            ClientContext clientContext;

            // Created before authentication and dropped if it fails.
            var cloud = new OneDriveBusinessCloud(logger);

            string accountName;
            string companyName;
            // Overwrites libraryUrl, username and password with the values that actually
            // authenticated, which may come from the prompt rather than the token.
            var authenticated = AuthenticateCore(token, tokenManager, out clientContext, out libraryUrl, out username, out password, out accountName, out companyName);
            if (!authenticated)
            {
                return new CloudWrapper(cloud: null, result: AppOrCloudInitializationResult.AuthenticationException);
            }

            cloud.SetClientContext(clientContext);
            cloud.AccountOnMicrosoft = accountName;
            cloud.CompanyOnMicrosoft = companyName;
            cloud.CloudURL = libraryUrl;

            // Lets the cloud ask this factory to authenticate again when it raises Unauthorized;
            // the handler relies on _currToken, which the successful AuthenticateCore above has
            // set.
            cloud.Unauthorized += new Action<OneDriveBusinessCloud>(Cloud_Unauthorized);

            return new CloudWrapper(cloud);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Tries the token's stored credentials first and, if they work, returns true without
        /// saving anything. Otherwise it loops on the login dialog: each failed attempt shows an
        /// error and clears the inputs, and the loop ends only when a login succeeds, which saves
        /// the token and updates _currToken, or when the dialog reports cancellation, which returns
        /// false. A token that failed is updated in place with the new credentials.
        /// </summary>
        protected bool AuthenticateCore(OneDriveBusinessToken token, TokenManager tokenManager, out ClientContext clientContext, out string libraryUrl, out string username, out string password, out string accountName, out string companyName)
        {
            libraryUrl = string.Empty;
            username = string.Empty;
            password = string.Empty;
            accountName = null;
            companyName = null;

            clientContext = null;

            var inputUsed = false;
            var success = false;

            if (token != null)
            {
                libraryUrl = token.LibraryURL;
                username = token.Username;
                password = token.Password;

                clientContext = AuthenticateUsingToken(token);
                success = clientContext != null;
            }

            if (success)
            {
                _currToken = token;
                ParseAccountAndCompanyNamesFromUsername(username, out accountName, out companyName);

                return true;
            }

            while (!inputUsed)
            {
                // inputUsed receives the dialog's cancelled flag, so a cancel ends the loop after
                // this attempt.
                clientContext = AuthenticateUsingLoginInput(out libraryUrl, out username, out password, out inputUsed);
                success = clientContext != null;
                if (success)
                {
                    if (token == null)
                    {
                        token = new OneDriveBusinessToken { LibraryURL = libraryUrl, Username = username, Password = password };
                    }
                    else
                    {
                        // Updating the existing object means Cloud_Unauthorized, which passes
                        // _currToken, refreshes that same token instance.
                        token.LibraryURL = libraryUrl;
                        token.Username = username;
                        token.Password = password;
                    }

                    tokenManager.SaveToken(token.ToStream());
                    _currToken = token;
                    
                    ParseAccountAndCompanyNamesFromUsername(username, out accountName, out companyName);

                    return true;
                }

                if (!inputUsed)
                {
                    _loginInput.ShowInvalidUsernameOrPassword();
                    _loginInput.ClearInputs();
                }
            }

            return false;
        }

        /// <summary>
        /// Handles the cloud's Unauthorized event by running AuthenticateCore on _currToken: if its
        /// credentials still work a new context is built silently, otherwise the user is prompted.
        /// On success the cloud gets the new context and names while CloudURL is left as it was; on
        /// cancellation the cloud is untouched.
        /// </summary>
        private void Cloud_Unauthorized(OneDriveBusinessCloud oneDriveBusinessCloud)
        {
            var username = _currToken.Username;
            var password = _currToken.Password;

            ClientContext clientContext;
            string authenticationLibraryUrl;
            string accountName;
            string companyName;
            var authenticated = AuthenticateCore(_currToken, _currTokenManager, out clientContext, out authenticationLibraryUrl, out username, out password, out accountName, out companyName);
            if (authenticated)
            {
                oneDriveBusinessCloud.AccountOnMicrosoft = accountName;
                oneDriveBusinessCloud.CompanyOnMicrosoft = companyName;
                oneDriveBusinessCloud.SetClientContext(clientContext);
            }
        }

        /// <summary>
        /// Returns the provided token wrapped for the associated cloud
        /// </summary>
        /// <param name="token">Authentication token</param>
        /// <returns>A wrapper containing the token</returns>
        public TokenWrapper RefreshToken(TokenBase token, TokenManager tokenManager, FormPosition callingFormPosition = null)
        {
            _currTokenManager = tokenManager;
            // Throws InvalidCastException for any other token type; nothing is checked against the
            // server here.
            var typedToken = (OneDriveBusinessToken)token;

            return new TokenWrapper(typedToken);
        }

        /// <summary>
        /// Creates an authenticated client context from a library URL, username and password
        /// </summary>
        /// <param name="libraryUrl">OneDrive for Business server URL</param>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        /// <returns>An authenticated client context, or null on failure</returns>
        public ClientContext AuthenticateUsingUsernameAndPassword(string libraryUrl, string username, string password)
        {
            try
            {
                // Any failure, including rejected credentials or a null password, is logged and
                // turned into a null context.
                return AuthenticateSP(libraryUrl, username, password);
            }
            catch (Exception ex)
            {
                _logger.Log(string.Format("OneDriveBusinessFactory.AuthenticateUsingUsernameAndPassword exception: {0}", ex));
                return null;
            }
        }

        public ClientContext AuthenticateUsingToken(OneDriveBusinessToken token)
        {
            try
            {
                return AuthenticateSP(token.LibraryURL, token.Username, token.Password);
            }
            catch (Exception ex)
            {
                _logger.Log(string.Format("OneDriveBusinessFactory.AuthenticateUsingToken exception: {0}", ex));
                return null;
            }
        }

        public ClientContext AuthenticateUsingLoginInput(out string libraryUrl, out string username, out string password, out bool wasCanceled)
        {
            wasCanceled = false;

            username = null;
            password = null;
            libraryUrl = null;

            try
            {
                LocalDriveSettings loginInfo = null;

                // The dialog runs on the UI thread; loginInfo is read right after, so this relies
                // on InvokeUI completing the callback before it returns.
                ThreadManager.Instance.InvokeUI(() =>
                {
                    loginInfo = _loginInput.ShowLoginInput();
                });

                wasCanceled = _loginInput.WasCanceled;

                // A null result, as after cancellation, returns null; wasCanceled tells the caller
                // whether to stop or prompt again.
                if (loginInfo == null)
                {
                    return null;
                }

                // LocalDriveSettings carries the dialog's result: Login holds the username and
                // Path the library URL.
                username = loginInfo.Login;
                libraryUrl = loginInfo.Path;
                password = loginInfo.Password;
                return AuthenticateSP(libraryUrl, username, password);
            }
            catch (Exception ex)
            {
                _logger.Log(string.Format("OneDriveBusinessFactory.AuthenticateUsingLoginInput exception: {0}", ex));
                return null;
            }
        }

        protected void ParseAccountAndCompanyNamesFromUsername(string username, out string accountName, out string companyName)
        {
            // Without a match both groups are empty strings, so accountName and companyName become
            // "".
            var regexMatch = Regex.Match(username, "^(.+)@(.+).onmicrosoft.com$");
            accountName = regexMatch.Groups[1].Value;
            companyName = regexMatch.Groups[2].Value;
        }

        /// <summary>
        /// Builds the personal-site URL from the username and verifies the credentials with a round
        /// trip; exceptions from a bad URL, a null password or rejected credentials propagate to
        /// the callers, which log them and return null.
        /// </summary>
        protected ClientContext AuthenticateSP(string libraryUrl, string username, string password)
        {
            var regexMatch = Regex.Match(username, "^(.+)@(.+).onmicrosoft.com$");
            var accountName = regexMatch.Groups[1].Value;
            var orgName = regexMatch.Groups[2].Value;

            // The personal site's name has an underscore for each dot in the account name.
            var sharePointSite = libraryUrl + String.Format("/personal/{1}_{0}_onmicrosoft_com/", orgName, accountName.Replace('.', '_'));
            var clientContext = new ClientContext(sharePointSite);

            // SharePointOnlineCredentials takes the password as a SecureString, so it is copied in
            // character by character.
            var securePassword = new SecureString();
            foreach (char c in password.ToCharArray())
            {
                securePassword.AppendChar(c);
            }

            clientContext.Credentials = new SharePointOnlineCredentials(username, securePassword);
            // Nothing is queued, so this only contacts the server, making bad credentials or an
            // unreachable site throw here instead of on first use.
            clientContext.ExecuteQuery();

            return clientContext;

        }

        public OneDriveBusinessToken DeserializeToken(Stream tokenStream)
        {
            var logger = LogManager.Logger;
            logger.Log($"OneDriveBusinessFactory.DeserializeToken: started...");
            // Rewinds first, so the stream must be seekable; disposing the StreamReader also
            // closes tokenStream.
            tokenStream.Position = 0;
            using (var reader = new StreamReader(tokenStream))
            {
                var tokenJson = reader.ReadToEnd();
                OneDriveBusinessToken token;
                try
                {
                    // MissingMemberHandling.Error rejects JSON carrying properties the token type
                    // lacks, so such a token counts as corrupted; the exception is logged by type
                    // and message and null is returned.
                    token = JsonConvert.DeserializeObject<OneDriveBusinessToken>(tokenJson, new JsonSerializerSettings {MissingMemberHandling = MissingMemberHandling.Error});
                }
                catch (Exception ex)
                {
                    logger.Log($"OneDriveBusinessFactory.DeserializeToken: error deserializing token: {ex.GetType().Name} {ex.Message}");
                    return null;
                }

                logger.Log($"OneDriveBusinessFactory.DeserializeToken: done.");

                return token;
            }
        }

        #endregion
    }
}

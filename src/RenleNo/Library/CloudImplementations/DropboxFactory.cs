/*
 * Implements the Dropbox cloud branch on top of the SharpBox library. GetToken runs the OAuth
 * request-token flow: it gets a request token with the app key and secret, shows the authorization
 * page through the injected authenticator, exchanges the request token for an access token, and
 * serializes that token into a stream. Create takes such a stream back, deserializes it, opens the
 * storage and wraps a DropboxCloud around it. Most failures come back as an
 * AppOrCloudInitializationResult inside the returned wrapper rather than as exceptions.
 * RefreshToken hands back the token it was given.
 */
using System;
using System.IO;
using System.Drawing;

using AppLimit.CloudComputing.SharpBox;
using AppLimit.CloudComputing.SharpBox.Exceptions;
using AppLimit.CloudComputing.SharpBox.StorageProvider.DropBox;

using RenleNo.BLTypes;
using RenleNo.Storage;
using RenleNo.Naming;
using RenleNo.Utils;
using RenleNo.Library.CloudImplementations.Dropbox;

namespace RenleNo.Library.CloudImplementations {
    public class DropboxFactory : CloudFactory {

        private ILog _logger;
        /// <summary>
        /// Used only by GetToken to show the Dropbox authorization page and capture the browser's
        /// response.
        /// </summary>
        public IWebBrowserAuthenticator Authenticator { get; private set; }

        public RenleNo.BLTypes.CloudType CloudType {
            get { return RenleNo.BLTypes.CloudType.Dropbox; }
        }
 
        public DropboxFactory(IWebBrowserAuthenticator authenticator,
            ILog logger) {
            Authenticator = authenticator;
            _logger = logger;
        }
        
        public TokenAsStreamWrapper GetToken(TokenManager tokenManager,
            FormPosition callingFormPosition = null) {

            _logger.Log(String.Format("DropboxFactory.GetToken: configuring and getting request token (SharpBox) ..."));
            var cloudStorage = new CloudStorage();
            // The same configuration object is passed to the request-token, authorization-URL and
            // exchange calls below, so all three use the version and callback set here.
            var dropBoxConfig = DropBoxConfiguration.GetStandardConfiguration();
            dropBoxConfig.APIVersion = DropBoxAPIVersion.V1;
            dropBoxConfig.AuthorizationCallBack = new Uri(tokenManager.TokenSettings.CallbackUrl);

            // Get request token
            CloudSettings cloudSettings = tokenManager.TokenSettings.CloudSettings;
            var requestToken = DropBoxStorageProviderTools.GetDropBoxRequestToken(dropBoxConfig, cloudSettings.AppKey, cloudSettings.AppSecret);
            // A null request token is the one failure in GetToken that throws instead of returning
            // a result code.
            if (requestToken == null) {
                _logger.Log(String.Format("DropboxFactory.GetToken: Can't get request token. Check Application Key & Secret values..."));
                throw new Exception("Can't get request token. Check Application Key & Secret values.");
            }

            string authorizationUrl;
            try {
                _logger.Log(String.Format("DropboxFactory.GetToken: requesting authorization..."));
                authorizationUrl = DropBoxStorageProviderTools.GetDropBoxAuthorizationUrl(dropBoxConfig, requestToken);
            }
            catch(Exception e) {
                _logger.Log(String.Format("DropboxFactory.GetToken: got exception while requesting authorization: {0} {1}, assuming no internet connection",
                    e.GetType().Name, e.Message));
                return new TokenAsStreamWrapper(null, AppOrCloudInitializationResult.CouldnotConnectWeb);
            }

            _logger.Log(String.Format("DropboxFactory.GetToken: got authorized, calling WaitForAuthorization..."));
            // The authorization window is 700 by 533 pixels, and the catcher is handed to the
            // authenticator along with it. The raw response is then converted by
            // AuthorizationResult into a result code.
            var response = Authenticator.Authorize(authorizationUrl, new DropboxAuthResponseCatcher(), new Size(700, 533));
            var authorizationResult = new AuthorizationResult(response);
            // Cancel and every other non-Ok code both return a null stream with that code; the
            // separate branch only changes the log message.
            if (authorizationResult.AppOrCloudInitializationResult == AppOrCloudInitializationResult.CancelRequested) {
                _logger.Log(String.Format("DropboxFactory.GetToken: WaitForAuthorization returned cancel request"));
                return new TokenAsStreamWrapper(null, authorizationResult.AppOrCloudInitializationResult);
            }

            if (authorizationResult.AppOrCloudInitializationResult != AppOrCloudInitializationResult.Ok) {
                _logger.Log(String.Format(
                    "DropboxFactory.GetToken: WaitForAuthorization returned result code: {0}",
                    authorizationResult.AppOrCloudInitializationResult));
                return new TokenAsStreamWrapper(null, authorizationResult.AppOrCloudInitializationResult);
            }

            _logger.Log(String.Format("DropboxFactory.GetToken: exchanging request token to access token and retuning"));
            ICloudStorageAccessToken accessToken;
            try {
                accessToken =
                    DropBoxStorageProviderTools.ExchangeDropBoxRequestTokenIntoAccessToken(
                        dropBoxConfig, cloudSettings.AppKey,
                        cloudSettings.AppSecret, requestToken);
            }
            catch (Exception) {
                _logger.Log(String.Format("DropboxFactory.GetToken: ExchangeDropBoxRequestTokenIntoAccessToken raised exception, means not authorized"));
                return new TokenAsStreamWrapper(null, AppOrCloudInitializationResult.AuthenticationException);
            }
            // The configuration type is written into the stream with the token; Create reads it
            // back with DeserializeSecurityToken.
            var stream = cloudStorage.SerializeSecurityTokenEx(accessToken, dropBoxConfig.GetType(), null);
            return new TokenAsStreamWrapper(stream);
        }

        public CloudWrapper Create(Stream tokenStream, TokenManager tokenManager) {
            _logger.Log(String.Format("DropboxFactory.Create: deserializing token..."));
            var cloudStorage = new CloudStorage();
            // Rewinds so deserialization starts at the beginning, wherever earlier writes or reads
            // left the position. This requires a seekable stream.
            tokenStream.Seek(0, SeekOrigin.Begin);
            ICloudStorageAccessToken accessToken = null;

            try {
                accessToken = cloudStorage.DeserializeSecurityToken(tokenStream);
            }
            catch(Exception e) {
                _logger.Log(String.Format("DropboxFactory.Create: error deserializing token: {0} {1}",
                    e.GetType().Name, e.Message));
                return new CloudWrapper(null, AppOrCloudInitializationResult.TokenIsCorrupted);
            }

            _logger.Log(String.Format("DropboxFactory.Create: deserialed token, getting configuration and opening storage..."));
            // Uses SharpBox's standard Dropbox configuration, not the one built in GetToken.
            ICloudStorageConfiguration config = CloudStorage.GetCloudConfigurationEasy(nSupportedCloudConfigurations.DropBox);
            try {
                cloudStorage.Open(config, accessToken);
            }
            catch(SharpBoxException e) {
                _logger.Log(String.Format("DropboxFactory.Create: got exception while opening storage: {0} {1}, assuming no internet connection",
                    e.GetType().Name, e.Message));
                return new CloudWrapper(null, AppOrCloudInitializationResult.CouldnotConnectWeb);
            }
            catch(UnauthorizedAccessException e) {
                _logger.Log(String.Format(
                    "DropboxFactory.Create: got exception while opening storage: {0} {1}, returning Authorization exception",
                    e.GetType().Name, e.Message));
                return new CloudWrapper(null, AppOrCloudInitializationResult.AuthenticationException);
            }

            // Open can return without throwing and still leave the storage closed; that case is
            // also reported as no connection.
            if (!cloudStorage.IsOpened) {
                _logger.Log(String.Format("DropboxFactory.Create: storage is not opened: assuming no internet connection"));
                return new CloudWrapper(null, AppOrCloudInitializationResult.CouldnotConnectWeb);
            }

            _logger.Log(String.Format("DropboxFactory.Create: storage opened"));
            var cloud = new DropboxCloud(cloudStorage, _logger);
            // The cloud settings are assigned before the first call made on the new cloud object.
            cloud.CloudSettings = tokenManager.TokenSettings.CloudSettings;
            AppOrCloudInitializationResult result;
            // Ensures the root folder exists before the wrapper is handed out. Its out result is
            // not inspected, and the wrapper is returned after this call either way.
            cloud.EnsureFolderExists("/", out result);
            return new CloudWrapper(cloud);
        }

        /// <summary>
        /// No refresh request is made for Dropbox here. The same token, which may be null, is
        /// wrapped and returned, and tokenManager and callingFormPosition are not used.
        /// </summary>
        public TokenWrapper RefreshToken(TokenBase token,
            TokenManager tokenManager,
            FormPosition callingFormPosition = null) {
            _logger.Log(String.Format("DropboxFactory.RefreshToken: returning token {0}", token != null ? "(present)" : "n/a"));
            return new TokenWrapper(token);
        }
    }
}

/*
 * Creates SkyDriveCloud instances for the OneDrive cloud type. GetToken runs the interactive
 * sign-in: it builds a client from the app key and secret, shows a dialog, exchanges the returned
 * code and serializes the access token to a stream. Create deserializes that stream into an
 * AccessToken, builds a client and cloud, and makes sure the root folder exists. Each GetToken or
 * Create call replaces the shared client field.
 */
using System;
using System.IO;
using RenleNo.BLTypes;
using RenleNo.Library.SkyDrive.Objects;
using RenleNo.Library.SkyDriveApi;
using RenleNo.Storage;
using RenleNo.Utils;

namespace RenleNo.Library.CloudImplementations
{
    using SkyDrive = RenleNo.Library.SkyDriveApi.SkyDrive;

    public class SkyDriveFactory : CloudFactory
    {
        public CloudType CloudType
        {
            get { return CloudType.OneDrive; }
        }

        SkyDrive client;

        readonly ISkyDriveAuthentificator authentificator;
        readonly ILog _logger;

        public SkyDriveFactory(ILog logger, ISkyDriveAuthentificator authentificator)
        {
            _logger = logger;
            this.authentificator = authentificator;
        }

        public TokenAsStreamWrapper GetToken(TokenManager tokenManager, FormPosition callingFormPosition = null)
        {
            _logger.Log(string.Format("SkyDriveFactory.GetToken: configuring and getting request token (SharpBox) ..."));

            client = new SkyDrive(tokenManager.TokenSettings.CloudSettings.AppKey, tokenManager.TokenSettings.CloudSettings.AppSecret, _logger, tokenManager);
            // Called before the dialog reads client.AuthURI.
            client.Authenticate(false);

            string authentificationResult = null;
            // Starts as false, so if the delegate never runs, the outcome counts as a cancel.
            bool? authDlgShownSuccess = false;
            // The dialog's outcome and access code are captured into locals through the closure
            // and read after InvokeUI returns.
            RenleNo.Utils.ThreadManager.Instance.InvokeUI(() =>
                {
                    authDlgShownSuccess = authentificator.ShowAuthentificationDialog(client.AuthURI);
                    authentificationResult = authentificator.AuthentificationResult;
                });
            // Both a null and a false dialog outcome count as a cancel.
            if (authDlgShownSuccess != true)
                return new TokenAsStreamWrapper(null, AppOrCloudInitializationResult.CancelRequested);

            // The code is stored on the client before the emptiness check, so an empty code is
            // stored as well.
            client.AccessCode = authentificationResult;
            if (string.IsNullOrEmpty(authentificationResult))
                return new TokenAsStreamWrapper(null, AppOrCloudInitializationResult.TokenIsCorrupted);

            _logger.Log(string.Format("SkyDriveFactory.GetToken: exchanging request token to access token and retuning"));

            AppOrCloudInitializationResult result;
            if (!client.RequestRefreshToken(out result))
                return new TokenAsStreamWrapper(null, result);

            // The serialized AccessToken is the stream that Create later deserializes.
            return new TokenAsStreamWrapper(Tools.SerializeToStream(client.AccessToken));
        }

        public CloudWrapper Create(Stream tokenStream, TokenManager tokenManager)
        {
            _logger.Log(string.Format("SkyDriveFactory.Create: deserializing token..."));

            // Rewinds the stream, which may still be at the end after writing, so it must be
            // seekable.
            tokenStream.Seek(0, SeekOrigin.Begin);
            AccessToken accessToken;
            // A failure in deserializing or in building the client is reported as
            // TokenIsCorrupted.
            try
            {
                accessToken = Tools.DeserializeFromStream<AccessToken>(tokenStream);
                client = new SkyDrive(tokenManager.TokenSettings.CloudSettings.AppKey, tokenManager.TokenSettings.CloudSettings.AppSecret, _logger, tokenManager, accessToken);
            }
            catch (Exception ex)
            {
                _logger.Log(string.Format("SkyDriveFactory.Create: error deserializing token: {0} {1}", ex.GetType().Name, ex.Message));
                return new CloudWrapper(null, AppOrCloudInitializationResult.TokenIsCorrupted);
            }

            SkyDriveCloud cloud = new SkyDriveCloud(client, _logger);

            AppOrCloudInitializationResult result;
            // "/" roots to "/CloudClipboard". The result is ignored, so the cloud is returned even
            // when the folder could not be created.
            cloud.EnsureFolderExists("/", out result);

            return new CloudWrapper(cloud);
        }

        /// <summary>
        /// Returns the token unchanged, without any refresh request.
        /// </summary>
        public TokenWrapper RefreshToken(TokenBase token, TokenManager tokenManager, FormPosition callingFormPosition = null)
        {
            _logger.Log(string.Format("SkyDriveFactory.RefreshToken: returning token"));
            return new TokenWrapper(token);
        }
    }
}

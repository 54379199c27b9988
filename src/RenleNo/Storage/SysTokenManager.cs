/*
 * Keeps a cloud access token in two encrypted, hidden files and falls back to the cloud factory's
 * sign-in when neither file can be read. GetToken tries the files in order and, on success, writes
 * the token back to both so that a missing copy is restored. Otherwise it asks cloudFactory for a
 * token, records the sign-in for analytics and saves the result. Each file is encrypted through an
 * ITokenEncryptor with a key string built from the machine name, OS version, processor count and
 * user name, so the save and load paths must build that string the same way.
 */
using RenleNo.Utils;
using System;
using RenleNo.Utils.Logging;
using RenleNo.Library;
using RenleNo.Library.Utils;
using System.IO;
using System.Linq;
using RenleNo.Settings;

namespace RenleNo.Storage
{
    public class SysTokenManager: TokenManager
    {
        private readonly ITokenEncryptor _tokenEncryptor;

        private readonly byte[] TOKEN_FILE_PREAMBLE = { (byte)'C', (byte)'2', (byte)'C', (byte)'T' };

        private readonly Sys sys;
        private readonly CloudFactory cloudFactory;
        private readonly TokenSettings _tokenSettings;

        protected readonly ISettingsChangeHandler _settingsChangeHandler;
        private readonly ILog _logger;

        public TokenSettings TokenSettings
        {
            get { return _tokenSettings; }
        }

        /// <summary>
        /// The encryptor is always a new TokenEncryptor; only sys, cloudFactory, the token settings
        /// and the logger come from the caller.
        /// </summary>
        public SysTokenManager(Sys sys, CloudFactory cloudFactory, TokenSettings tokenSettings, ILog logger)
        {
            _tokenEncryptor = new TokenEncryptor();
            this.sys = sys;
            this.cloudFactory = cloudFactory;
            this._tokenSettings = tokenSettings;
            _logger = logger;
        }

        /// <summary>
        /// When no file can be read and sign-in yields no token, returns a wrapper with a null
        /// stream and the factory's result code.
        /// </summary>
        public TokenAsStreamWrapper GetToken(FormPosition callingFormPosition = null)
        {
            _logger.Log($"SysTokenManager.GetToken: starting: loading token from {_tokenSettings.TokenFile} {_tokenSettings.TokenFile2}...");

            var token = LoadToken(_tokenSettings.TokenFile, _tokenSettings.TokenFile2);
            if (token != null)
            {
                _logger.Log($"SysTokenManager.GetToken: loaded token, saving (to make sure both are saved) and returning");
                // Saving to both paths means that if only the second file could be decrypted, the
                // first is recreated from it.
                SaveToken(token, _tokenSettings.TokenFile, _tokenSettings.TokenFile2);
                return new TokenAsStreamWrapper(token);
            }

            _logger.Log($"SysTokenManager.GetToken: could not load token, calling cloudFactory.GetToken...");

            var cloudInitializationResult = cloudFactory.GetToken(this, callingFormPosition);
            if (cloudInitializationResult.TokenStream == null)
            {
                _logger.Log($"SysTokenManager.GetToken: cloudFactory.GetToken: could not get token: {cloudInitializationResult.AppOrCloudInitializationResult}");

                return new TokenAsStreamWrapper(null, cloudInitializationResult.AppOrCloudInitializationResult);
            }

            UsageAnalytics.UsageAnalytics.Instance.App_CloudSignIn(cloudFactory.CloudType);

            _logger.Log($"SysTokenManager.GetToken: cloudFactory.GetToken: got token, saving and returning");
            SaveToken(cloudInitializationResult.TokenStream, _tokenSettings.TokenFile, _tokenSettings.TokenFile2);
            // The factory's result is returned as it came back, not wrapped again like a loaded
            // token.
            return cloudInitializationResult;
        }

        public void DeleteToken()
        {
            DeleteFiles(_tokenSettings.TokenFile, _tokenSettings.TokenFile2);
        }

        public void SaveToken(Stream tokenStream)
        {
            // Returning on null keeps the existing files, because saving deletes each file before
            // writing it.
            if (tokenStream == null)
                return;

            SaveToken(tokenStream, _tokenSettings.TokenFile, _tokenSettings.TokenFile2);
        }

        /// <summary>
        /// Each path is tried on its own; a failure on one is logged inside TrySaveTokenToPath and
        /// does not stop the next.
        /// </summary>
        private void SaveToken(Stream token, params string[] paths)
        {
            foreach (string path in paths)
            {
                TrySaveTokenToPath(token, path);
            }
        }

        /// <summary>
        /// Copies everything from offset to the end of the stream in 1024-byte chunks; the stream
        /// must be seekable, and its position ends at the end.
        /// </summary>
        static byte[] ReadAll(Stream stream, int offset)
        {
            var buffer = new byte[1024];
            stream.Seek(offset, SeekOrigin.Begin);

            using (var memoryStream = new MemoryStream())
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    memoryStream.Write(buffer, 0, read);
                }
                return memoryStream.ToArray();
            }
        }

        private void TrySaveTokenToPath(Stream token, string path)
        {
            try
            {
                // LoadToken builds the same string, and it is the key given to the encryptor, so a
                // file written on one machine or for one user is decrypted with a different key on
                // another.
                var serial = Environment.MachineName + Environment.OSVersion +
                    Environment.ProcessorCount.ToString() +
                    Environment.UserName;

                // The old file is removed before writing; if encryption then fails, this path
                // holds no token until the next successful save.
                sys.DeleteFile(path);
                
                var tokenBody = ReadAll(token, 0);

                EncryptTokenToFile(path, serial, tokenBody);

                sys.MakeFileHidden(path);
            }
            catch (Exception ex)
            {
                _logger.Log($"SysTokenManager.TrySaveTokenToPath: failed");
                _logger.Log(ex);
            }
        }

        /// <summary>
        /// Where and Select are lazy, so paths are tried in order and FirstOrDefault stops at the
        /// first that decrypts, leaving later files unread; returns null when none exists or none
        /// decrypts.
        /// </summary>
        private Stream LoadToken(params string[] paths)
        {
            return paths
                .Where(path => sys.Exists(path))
                .Select(path => LoadToken(path))
                .FirstOrDefault(stream => stream != null);
        }

        private Stream LoadToken(string path)
        {
            Stream result = null;
            try
            {
                var serial = Environment.MachineName + Environment.OSVersion +
                    Environment.ProcessorCount.ToString() +
                    Environment.UserName;

                var freshTokenBytes = DecryptTokenFromFile(path, serial);

                // Turning a null result into an exception sends it through the same
                // log-and-return-null path as every other failure.
                if (freshTokenBytes == null) { throw new Exception("Decryption failed."); }

                // The returned MemoryStream is left positioned after the written bytes; SaveToken
                // reads it again from offset 0 through ReadAll.
                result = new MemoryStream();

                result.Write(freshTokenBytes, 0, freshTokenBytes.Length);
            }
            catch (Exception ex)
            {
                _logger.Log($"SysTokenManager.LoadToken: failed");
                _logger.Log(ex);
            }

            return result;
        }

        private void EncryptTokenToFile(string path, string serial, byte[] tokenBody)
        {
            _tokenEncryptor.EncryptTokenToFile(path, serial, tokenBody);
        }

        private byte[] DecryptTokenFromFile(string path, string serial)
        {
            return _tokenEncryptor.DecryptTokenFromFile(path, serial);
        }

        /// <summary>
        /// Deletes every given path through sys; exceptions from sys.DeleteFile are not caught
        /// here.
        /// </summary>
        private void DeleteFiles(params string[] paths)
        {
            foreach (string path in paths)
            {
                sys.DeleteFile(path);
            }
        }
    }
}

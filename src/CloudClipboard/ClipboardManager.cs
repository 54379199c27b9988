using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using CloudClipboard.Storage;
using Newtonsoft.Json;
using RenleNo.Library;
using RenleNo.Utils;

namespace CloudClipboard
{
    /// <summary>
    /// Keeps the clipboard in one file in the connected cloud: each computer uploads the text it
    /// copies and takes up the text that others uploaded.
    /// </summary>
    public class ClipboardManager
    {
        public static readonly ClipboardManager Instance = new ClipboardManager();

        /// <summary>
        /// The file, under the app's folder in the cloud, that holds the last clipboard sent.
        /// </summary>
        public const string ClipboardFilePath = "/clipboard.json";

        /// <summary>
        /// The hash of the clipboard this computer last sent or received.
        /// </summary>
        private string _lastHash;

        public DateTime? LastSent { get; private set; }
        public DateTime? LastReceived { get; private set; }

        public static ClipboardState CreateTextState(string text)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                return new ClipboardState
                {
                    Format = ClipboardDataFormat.Text,
                    Data = text,
                    Hash = BitConverter.ToString(hash).Replace("-", "")
                };
            }
        }

        /// <summary>
        /// Uploads the text in place of the earlier clipboard, unless it is the clipboard this
        /// computer last sent or received. Returns whether it was uploaded.
        /// </summary>
        public bool Send(Cloud cloud, string text, out AppOrCloudInitializationResult result)
        {
            result = AppOrCloudInitializationResult.Ok;
            var state = CreateTextState(text);
            if (state.Hash == _lastHash)
            {
                return false;
            }

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(state))))
            {
                if (!cloud.UploadFile(ClipboardFilePath, stream, null, CancellationToken.None, out result))
                {
                    return false;
                }
            }

            _lastHash = state.Hash;
            LastSent = DateTime.Now;
            return true;
        }

        /// <summary>
        /// The clipboard in the cloud, when it is not the one this computer last sent or
        /// received; otherwise null.
        /// </summary>
        public ClipboardState Receive(Cloud cloud, out AppOrCloudInitializationResult result)
        {
            if (cloud.GetFileSystemEntry(ClipboardFilePath, out result) == null)
            {
                return null;
            }

            ClipboardState state;
            using (var stream = cloud.DownloadFile(ClipboardFilePath, out result))
            {
                if (stream == null)
                {
                    return null;
                }
                // Some clouds hand the stream back at its end.
                stream.Seek(0, SeekOrigin.Begin);
                try
                {
                    state = JsonConvert.DeserializeObject<ClipboardState>(new StreamReader(stream).ReadToEnd());
                }
                catch (JsonException)
                {
                    result = AppOrCloudInitializationResult.InternalError;
                    return null;
                }
            }

            if (state == null || state.Hash == _lastHash)
            {
                return null;
            }

            _lastHash = state.Hash;
            LastReceived = DateTime.Now;
            return state;
        }
    }
}

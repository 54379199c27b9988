// Stand-in for the SharpBox cloud storage library (AppLimit.CloudComputing.SharpBox), which no
// package registry serves and whose Dropbox v1 service is gone. It keeps the members that the
// program's Dropbox path calls and does their work on a local folder that stands for the Dropbox
// account: the folder named by the CLOUDCLIPBOARD_DROPBOX_FOLDER environment variable (by default
// "Dropbox" in the home folder) holds the account's files under "files" and the access tokens it
// issued in "tokens". Sign-in is made locally: the request token and its exchange never leave
// this process, and the authorization URL is the callback URL itself, carrying uid and the
// request token.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppLimit.CloudComputing.SharpBox.Exceptions;
using AppLimit.CloudComputing.SharpBox.StorageProvider.DropBox;

namespace AppLimit.CloudComputing.SharpBox
{
    public interface ICloudStorageConfiguration
    {
    }

    public interface ICloudStorageAccessToken
    {
    }

    public interface ICloudFileSystemEntry
    {
        string Name { get; }
        long Length { get; }
        DateTime Modified { get; }
        ICloudDirectoryEntry Parent { get; }
    }

    public interface ICloudDirectoryEntry : ICloudFileSystemEntry
    {
        int Count { get; }
        ICloudFileSystemEntry GetChild(int idx);
    }

    public class FileDataTransferEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public delegate void FileOperationProgressChanged(object sender, FileDataTransferEventArgs e);

    public enum nSupportedCloudConfigurations
    {
        DropBox
    }

    /// <summary>
    /// An entry of the account folder; the account's root has no parent.
    /// </summary>
    class LocalFileEntry : ICloudFileSystemEntry
    {
        protected readonly FileSystemInfo Info;

        public LocalFileEntry(FileSystemInfo info)
        {
            Info = info;
        }

        public string FullPath { get { return Info.FullName; } }
        public virtual string Name { get { return Info.Name; } }
        public long Length { get { return Info is FileInfo ? ((FileInfo)Info).Length : 0; } }
        public DateTime Modified { get { return Info.LastWriteTimeUtc; } }

        public ICloudDirectoryEntry Parent
        {
            get
            {
                var parent = Path.GetDirectoryName(Info.FullName.TrimEnd(Path.DirectorySeparatorChar));
                return IsRoot(Info.FullName) ? null : new LocalDirectoryEntry(new DirectoryInfo(parent));
            }
        }

        public static bool IsRoot(string path)
        {
            return string.Equals(Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar),
                Path.GetFullPath(DropBoxAccount.FilesFolder).TrimEnd(Path.DirectorySeparatorChar), StringComparison.Ordinal);
        }

        public static ICloudFileSystemEntry Create(string path)
        {
            if (Directory.Exists(path)) return new LocalDirectoryEntry(new DirectoryInfo(path));
            if (File.Exists(path)) return new LocalFileEntry(new FileInfo(path));
            throw new SharpBoxException(SharpBoxErrorCodes.ErrorFileNotFound);
        }
    }

    class LocalDirectoryEntry : LocalFileEntry, ICloudDirectoryEntry
    {
        List<ICloudFileSystemEntry> _children;

        public LocalDirectoryEntry(DirectoryInfo info) : base(info)
        {
        }

        public override string Name { get { return IsRoot(FullPath) ? "/" : base.Name; } }

        List<ICloudFileSystemEntry> Children
        {
            get
            {
                return _children ?? (_children = ((DirectoryInfo)Info).GetFileSystemInfos()
                    .OrderBy(i => i.Name, StringComparer.Ordinal)
                    .Select(i => Create(i.FullName)).ToList());
            }
        }

        public int Count { get { return Children.Count; } }

        public ICloudFileSystemEntry GetChild(int idx)
        {
            return idx >= 0 && idx < Children.Count ? Children[idx] : null;
        }
    }

    public class CloudStorage
    {
        const string TokenStreamHeader = "SharpBox security token";

        public bool IsOpened { get; private set; }
        public ICloudStorageAccessToken CurrentAccessToken { get; private set; }

        public static ICloudStorageConfiguration GetCloudConfigurationEasy(nSupportedCloudConfigurations configtype, params object[] param)
        {
            return DropBoxConfiguration.GetStandardConfiguration();
        }

        public ICloudStorageAccessToken Open(ICloudStorageConfiguration configuration, ICloudStorageAccessToken token)
        {
            if (!DropBoxAccount.IsIssued(token as DropBoxToken))
                throw new UnauthorizedAccessException("The access token was not issued for this account.");

            Directory.CreateDirectory(DropBoxAccount.FilesFolder);
            CurrentAccessToken = token;
            IsOpened = true;
            return token;
        }

        public ICloudDirectoryEntry GetRoot()
        {
            if (!IsOpened)
                throw new SharpBoxException(SharpBoxErrorCodes.ErrorOpenedConnectionNeeded);
            if (!DropBoxAccount.IsIssued((DropBoxToken)CurrentAccessToken))
                throw new SharpBoxException(SharpBoxErrorCodes.ErrorCouldNotRetrieveDirectoryList);
            return new LocalDirectoryEntry(new DirectoryInfo(DropBoxAccount.FilesFolder));
        }

        static string Combine(string path, ICloudDirectoryEntry parent)
        {
            var start = path.StartsWith("/") || parent == null ? DropBoxAccount.FilesFolder : ((LocalFileEntry)parent).FullPath;
            var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Any(p => p == ".." || p.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0))
                throw new SharpBoxException(SharpBoxErrorCodes.ErrorInvalidFileOrDirectoryName);
            return parts.Aggregate(start, Path.Combine);
        }

        public ICloudDirectoryEntry GetFolder(string path, ICloudDirectoryEntry parent)
        {
            var folder = GetFileSystemObject(path, parent) as ICloudDirectoryEntry;
            if (folder == null)
                throw new SharpBoxException(SharpBoxErrorCodes.ErrorFileNotFound);
            return folder;
        }

        public ICloudFileSystemEntry GetFileSystemObject(string name, ICloudDirectoryEntry parent)
        {
            return LocalFileEntry.Create(Combine(name, parent));
        }

        public ICloudDirectoryEntry CreateFolderEx(string path, ICloudDirectoryEntry parent)
        {
            return new LocalDirectoryEntry(Directory.CreateDirectory(Combine(path, parent)));
        }

        /// <summary>
        /// Copies into a file outside the account first, so a cancelled transfer leaves nothing
        /// behind, then replaces the entry with it.
        /// </summary>
        public ICloudFileSystemEntry UploadFile(Stream uploadDataStream, string name, ICloudDirectoryEntry parent, FileOperationProgressChanged delProgress)
        {
            var target = Combine(name, parent);
            Directory.CreateDirectory(DropBoxAccount.TransferFolder);
            var partial = Path.Combine(DropBoxAccount.TransferFolder, Guid.NewGuid().ToString("N"));
            try
            {
                using (var output = File.Create(partial))
                {
                    var buffer = new byte[64 * 1024];
                    int read;
                    while ((read = uploadDataStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        // In this stub, each event carries only the Cancel flag. SharpBox's
                        // transfer event arguments also report progress figures, such as the bytes
                        // transferred.
                        var args = new FileDataTransferEventArgs();
                        if (delProgress != null) delProgress(this, args);
                        if (args.Cancel)
                            throw new SharpBoxException(SharpBoxErrorCodes.ErrorTransferAbortedManually);
                    }
                }
                if (File.Exists(target)) File.Delete(target);
                File.Move(partial, target);
            }
            finally
            {
                if (File.Exists(partial)) File.Delete(partial);
            }
            return LocalFileEntry.Create(target);
        }

        public void DownloadFile(string name, ICloudDirectoryEntry parent, Stream targetDataStream)
        {
            var path = Combine(name, parent);
            if (!File.Exists(path))
                throw new SharpBoxException(SharpBoxErrorCodes.ErrorFileNotFound);
            using (var input = File.OpenRead(path))
                input.CopyTo(targetDataStream);
        }

        public bool DeleteFileSystemEntry(ICloudFileSystemEntry fsentry)
        {
            var entry = fsentry as LocalFileEntry;
            if (entry == null || LocalFileEntry.IsRoot(entry.FullPath))
                return false;
            if (entry is ICloudDirectoryEntry)
                Directory.Delete(entry.FullPath, true);
            else
                File.Delete(entry.FullPath);
            return true;
        }

        public Stream SerializeSecurityTokenEx(ICloudStorageAccessToken token, Type configurationType, Dictionary<string, string> additionalMetaData)
        {
            var dropBoxToken = (DropBoxToken)token;
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.WriteLine(TokenStreamHeader);
            writer.WriteLine(configurationType.FullName);
            writer.WriteLine(dropBoxToken.Key);
            writer.WriteLine(dropBoxToken.Secret);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        public ICloudStorageAccessToken DeserializeSecurityToken(Stream tokenStream)
        {
            var lines = new StreamReader(tokenStream).ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            if (lines.Length < 4 || lines[0] != TokenStreamHeader || lines[1] != typeof(DropBoxConfiguration).FullName
                || lines[2].Length == 0 || lines[3].Length == 0)
                throw new InvalidDataException("The stream does not hold a security token.");
            return new DropBoxToken(lines[2], lines[3]);
        }
    }
}

namespace AppLimit.CloudComputing.SharpBox.Exceptions
{
    public enum SharpBoxErrorCodes
    {
        ErrorFileNotFound,
        ErrorCouldNotRetrieveDirectoryList,
        ErrorOpenedConnectionNeeded,
        ErrorInvalidFileOrDirectoryName,
        ErrorTransferAbortedManually
    }

    public class SharpBoxException : Exception
    {
        public SharpBoxException(SharpBoxErrorCodes errorCode) : base(errorCode.ToString())
        {
            ErrorCode = errorCode;
        }

        public SharpBoxErrorCodes ErrorCode { get; private set; }
    }
}

namespace AppLimit.CloudComputing.SharpBox.StorageProvider.DropBox
{
    public enum DropBoxAPIVersion
    {
        V0,
        V1
    }

    public class DropBoxConfiguration : ICloudStorageConfiguration
    {
        public DropBoxAPIVersion APIVersion { get; set; }
        public Uri AuthorizationCallBack { get; set; }

        public static DropBoxConfiguration GetStandardConfiguration()
        {
            return new DropBoxConfiguration { APIVersion = DropBoxAPIVersion.V1 };
        }
    }

    public class DropBoxRequestToken
    {
        internal DropBoxRequestToken(string key) { Key = key; }
        public string Key { get; private set; }
    }

    public class DropBoxToken : ICloudStorageAccessToken
    {
        internal DropBoxToken(string key, string secret)
        {
            Key = key;
            Secret = secret;
        }

        public string Key { get; private set; }
        public string Secret { get; private set; }
    }

    public class DropBoxQuotaInfo
    {
        public ulong NormalBytes { get; internal set; }
        public ulong SharedBytes { get; internal set; }
        public ulong QuotaBytes { get; internal set; }
    }

    public class DropBoxAccountInfo
    {
        public DropBoxQuotaInfo QuotaInfo { get; internal set; }
    }

    /// <summary>
    /// The local folder that stands for the account, and the access tokens issued for it.
    /// </summary>
    static class DropBoxAccount
    {
        /// <summary>
        /// The basic account's quota.
        /// </summary>
        public const ulong QuotaBytes = 2UL * 1024 * 1024 * 1024;

        public static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("CLOUDCLIPBOARD_DROPBOX_FOLDER");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Dropbox")
                    : folder;
            }
        }

        public static string FilesFolder { get { return Path.Combine(Folder, "files"); } }
        public static string TransferFolder { get { return Path.Combine(Folder, "transfers"); } }
        static string TokensFile { get { return Path.Combine(Folder, "tokens"); } }

        public static string Uid
        {
            get { return ((uint)Path.GetFullPath(Folder).Aggregate(17, (hash, c) => hash * 31 + c)).ToString(); }
        }

        public static bool IsIssued(DropBoxToken token)
        {
            return token != null && File.Exists(TokensFile)
                && File.ReadAllLines(TokensFile).Contains(token.Key + " " + token.Secret);
        }

        public static DropBoxToken Issue()
        {
            var token = new DropBoxToken(Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            File.AppendAllLines(TokensFile, new[] { token.Key + " " + token.Secret });
            return token;
        }
    }

    public static class DropBoxStorageProviderTools
    {
        static readonly HashSet<string> IssuedRequestTokens = new HashSet<string>();

        /// <summary>
        /// In this stub, consumerKey and consumerSecret are ignored. SharpBox sends them to Dropbox
        /// to obtain the request token.
        /// </summary>
        public static DropBoxRequestToken GetDropBoxRequestToken(DropBoxConfiguration configuration, string consumerKey, string consumerSecret)
        {
            var token = new DropBoxRequestToken(Guid.NewGuid().ToString("N"));
            lock (IssuedRequestTokens) IssuedRequestTokens.Add(token.Key);
            return token;
        }

        public static string GetDropBoxAuthorizationUrl(DropBoxConfiguration configuration, DropBoxRequestToken dropBoxRequestToken)
        {
            var callback = configuration.AuthorizationCallBack.ToString();
            return callback + (callback.Contains("?") ? "&" : "?")
                + "uid=" + DropBoxAccount.Uid + "&oauth_token=" + Uri.EscapeDataString(dropBoxRequestToken.Key);
        }

        public static ICloudStorageAccessToken ExchangeDropBoxRequestTokenIntoAccessToken(DropBoxConfiguration configuration, string consumerKey, string consumerSecret, DropBoxRequestToken dropBoxRequestToken)
        {
            lock (IssuedRequestTokens)
            {
                if (dropBoxRequestToken == null || !IssuedRequestTokens.Remove(dropBoxRequestToken.Key))
                    throw new UnauthorizedAccessException("The request token was not issued here.");
            }
            return DropBoxAccount.Issue();
        }

        public static DropBoxAccountInfo GetAccountInformation(ICloudStorageAccessToken token)
        {
            // In this stub, the used bytes are the total size of the files under the files folder,
            // shared bytes are always 0 and the quota is the fixed QuotaBytes. SharpBox reports
            // the account's own figures from Dropbox instead.
            if (!DropBoxAccount.IsIssued(token as DropBoxToken))
                throw new SharpBoxException(SharpBoxErrorCodes.ErrorCouldNotRetrieveDirectoryList);
            var files = new DirectoryInfo(DropBoxAccount.FilesFolder);
            var used = files.Exists ? files.GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
            return new DropBoxAccountInfo
            {
                QuotaInfo = new DropBoxQuotaInfo { NormalBytes = (ulong)used, SharedBytes = 0, QuotaBytes = DropBoxAccount.QuotaBytes }
            };
        }
    }
}

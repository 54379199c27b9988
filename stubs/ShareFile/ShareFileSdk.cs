// Stand-in for the Citrix ShareFile SDK, which no package registry serves. It holds only the
// members that CitrixShareFileCloud calls (the models' enums already stand in src/ShareFile), so
// that the code compiles and runs; it talks to no server. No job of this program reaches it:
// every query reports that no ShareFile server is available.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ShareFile.Api.Client.FileSystem;
using ShareFile.Api.Client.Requests;
using ShareFile.Api.Client.Transfers;
using ShareFile.Api.Client.Transfers.Uploaders;
using ShareFile.Api.Models;

namespace ShareFile.Api.Models
{
    public class ODataObject
    {
        public string Id { get; set; }
        public Uri url { get; set; }
    }

    public class ODataFeed<T> : ODataObject
    {
        public IEnumerable<T> Feed { get; set; }
    }

    public class Item : ODataObject
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public DateTime? ClientModifiedDate { get; set; }
        public long? FileSizeBytes { get; set; }
    }

    public class Folder : Item
    {
    }

    public class File : Item
    {
    }

    public class User : ODataObject
    {
    }

    public class AccountUser : User
    {
        public int? StorageQuotaLimitGB { get; set; }
        public int? StorageQuotaPercent { get; set; }
    }

    public class Session : ODataObject
    {
    }
}

namespace ShareFile.Api.Client.Requests
{
    public interface IQuery
    {
        void Execute();
    }

    public interface IQuery<T> where T : class
    {
        T Execute();
        IQuery<T> Expand(string expandProperty);
        IQuery<T> Select(string selectProperty);
    }

    /// <summary>
    /// Every query fails as a server that cannot be reached would.
    /// </summary>
    class UnreachableQuery<T> : IQuery, IQuery<T> where T : class
    {
        void IQuery.Execute() { Execute(); }
        public T Execute() { throw new Exceptions.ODataException("No ShareFile server is available."); }
        /// <summary>
        /// Expand and Select ignore the property name and return this same query, whereas in the
        /// SDK they add the property to the OData request.
        /// </summary>
        public IQuery<T> Expand(string expandProperty) { return this; }
        public IQuery<T> Select(string selectProperty) { return this; }
    }
}

namespace ShareFile.Api.Client.Exceptions
{
    public class ODataException : Exception
    {
        public ODataException(string message) : base(message) { }
    }

    public class WebAuthenticationException : Exception
    {
        public WebAuthenticationException(string message) : base(message) { }
    }
}

namespace ShareFile.Api.Client.FileSystem
{
    public interface IPlatformFile
    {
        string FullName { get; }
        long Length { get; }
        Stream OpenRead();
    }

    public class PlatformFileStream : IPlatformFile
    {
        readonly Stream _stream;

        public PlatformFileStream(Stream stream, long length, string name)
        {
            _stream = stream;
            Length = length;
            FullName = name;
        }

        public string FullName { get; private set; }
        public long Length { get; private set; }
        public Stream OpenRead() { return _stream; }
    }
}

namespace ShareFile.Api.Client.Security.Authentication.OAuth2
{
    public class OAuthToken
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string Subdomain { get; set; }
    }

    public class OAuthService
    {
        /// <summary>
        /// The client, id and secret are ignored; the SDK service uses them to request tokens.
        /// </summary>
        public OAuthService(ShareFileClient client, string clientId, string clientSecret) { }
    }
}

namespace ShareFile.Api.Client.Transfers
{
    public class UploadSpecificationRequest
    {
        public string FileName { get; set; }
        public bool Overwrite { get; set; }
        public DateTime? ClientModifiedDateUtc { get; set; }
        public Uri Parent { get; set; }
        public long FileSize { get; set; }
    }

    public class UploadedFile
    {
        public string Id { get; set; }
        public string Filename { get; set; }
    }

    public class UploadResponse : IEnumerable<UploadedFile>
    {
        readonly List<UploadedFile> _files = new List<UploadedFile>();
        public IEnumerator<UploadedFile> GetEnumerator() { return _files.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class FileDownloader
    {
        public void DownloadTo(Stream fileStream)
        {
            throw new Exceptions.ODataException("No ShareFile server is available.");
        }
    }
}

namespace ShareFile.Api.Client.Transfers.Uploaders
{
    public class FileUploaderConfig
    {
    }

    public class SyncUploaderBase
    {
        public UploadResponse Upload(Dictionary<string, object> transferMetadata = null)
        {
            throw new Exceptions.ODataException("No ShareFile server is available.");
        }
    }
}

namespace ShareFile.Api.Client
{
    public class ShareFileClient
    {
        /// <summary>
        /// The base address is not kept, unlike the SDK client, which sends its requests there.
        /// </summary>
        public ShareFileClient(string baseUri) { }

        public ItemsEntity Items { get; } = new ItemsEntity();
        public UsersEntity Users { get; } = new UsersEntity();
        public SessionsEntity Sessions { get; } = new SessionsEntity();

        public SyncUploaderBase GetFileUploader(UploadSpecificationRequest uploadSpecificationRequest, IPlatformFile file, FileUploaderConfig config = null, int? expirationDays = null)
        {
            return new SyncUploaderBase();
        }

        public FileDownloader GetFileDownloader(Item itemToDownload) { return new FileDownloader(); }

        public class ItemsEntity
        {
            public IQuery<Item> Get() { return new UnreachableQuery<Item>(); }
            public IQuery<Item> ByPath(Uri url, string path) { return new UnreachableQuery<Item>(); }
            public IQuery<Folder> CreateFolder(Uri parentUrl, Folder folder, bool overwrite = false, bool passthrough = false) { return new UnreachableQuery<Folder>(); }
            public IQuery<Item> Update(Uri url, Item item, string batchId = null, long batchSizeInBytes = 0, bool forceSync = false, bool scheduleAsync = true, bool resolveFolderNameConflict = false) { return new UnreachableQuery<Item>(); }
            public IQuery<ODataFeed<Item>> GetChildren(Uri url, bool includeDeleted = false) { return new UnreachableQuery<ODataFeed<Item>>(); }
            public IQuery Delete(Uri url, bool singleversion = false, bool forceSync = false) { return new UnreachableQuery<Item>(); }
        }

        public class UsersEntity
        {
            public IQuery<User> Get(string id = null, string emailAddress = null) { return new UnreachableQuery<User>(); }
        }

        public class SessionsEntity
        {
            public IQuery<Session> Get() { return new UnreachableQuery<Session>(); }
        }
    }
}

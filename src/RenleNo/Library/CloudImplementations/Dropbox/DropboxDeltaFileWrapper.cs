/*
 * Presents one Dropbox delta entry's metadata as a CloudFileSystemEntry, deriving id, name, full
 * name and parent id from its path; the directory wrapper derives from it.
 */
using System;
using System.Web;
using RenleNo.Utils;

namespace RenleNo.Library.CloudImplementations.Dropbox
{
    public class DropboxDeltaFileWrapper : CloudFileSystemEntry
    {
        private string _parentId;

        #region Private Members

        private readonly DropboxDeltaEntryMetadataDTO _deltaEntryMetadata;

        #endregion

        #region Constructor

        public DropboxDeltaFileWrapper(DropboxDeltaEntryMetadataDTO metadata)
        {
            _deltaEntryMetadata = metadata;
            // Computed once here from the path at construction time; a path without any '/' makes
            // GetParentPath throw.
            _parentId = GetParentPath();
        }

        #endregion

        #region CloudFile Members

        public string Id { get { return _deltaEntryMetadata.path; } }
        public string Name
        {
            // Takes the text after the last '/': "/Docs/a.txt" gives "a.txt", and a path ending in
            // '/' gives an empty name. The setter discards values.
            get { return _deltaEntryMetadata.path.Substring(_deltaEntryMetadata.path.LastIndexOf('/') + 1); }
            set { }
        }
        public long Size
        {
            get { return _deltaEntryMetadata.bytes; }
            set { _deltaEntryMetadata.bytes = value; }
        }
        public DateTime? Modified
        {
            get { return _deltaEntryMetadata.modified; }
            set { }
        }
        public CloudDirectoryEntry Parent { get; set; }

        public string GetFullName()
        {
            return _deltaEntryMetadata.path;
        }

        public string GetFullNameCloudRooted()
        {
            return GetFullName();
        }

        public bool IsDirectory
        {
            get
            {
                return _deltaEntryMetadata.is_dir;
            }
        }
        public string ParentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }
        private string GetParentPath()
        {
            var path = _deltaEntryMetadata.path;
            path = path.TrimEnd('/');
            // For "/Docs/Sub/" the trailing slash is trimmed, the last '/' is at index 5, so
            // "/Docs" passes through IncludeLeadingSlash and becomes "/docs"; unlike Id, the
            // result is lowercased.
            return path.Substring(0, path.LastIndexOf('/')).IncludeLeadingSlash().ToLower();
        }

        #endregion
    }
}

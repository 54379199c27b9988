using System.Collections.Generic;

namespace RenleNo.Library.CloudImplementations.Dropbox
{
    /// <summary>
    /// Directory form of a delta entry. Children starts as an empty list, never null, until
    /// replaced through the setter.
    /// </summary>
    public class DropboxDeltaDirectoryWrapper : DropboxDeltaFileWrapper, CloudDirectoryEntry
    {
        #region Constructors

        public DropboxDeltaDirectoryWrapper(DropboxDeltaEntryMetadataDTO metadata)
            : base(metadata)
        {
            Children = new List<CloudFileSystemEntry>();
        }

        #endregion


        #region CloudDirectoryEntry Members

        /// <summary>
        /// Gets the collection of subdirectories and files located under this directory.
        /// </summary>
        public IEnumerable<CloudFileSystemEntry> Children { get; set; }
        #endregion
    }
}

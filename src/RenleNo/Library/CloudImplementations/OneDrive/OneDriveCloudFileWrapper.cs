/*
 * Base for OneDrive file wrappers that keeps the folder entry and the map of all folder entries
 * for subclasses to use.
 */
using System.Collections.Generic;
using RenleNo.Library.SkyDriveApi.Objects;

namespace RenleNo.Library.CloudImplementations.OneDrive
{
    public class OneDriveCloudFileWrapper : CloudFile
    {
        #region Protected Fields

        protected readonly Dictionary<string, OneDriveFolderEntryInfo> _folderEntriesMap;
        protected readonly OneDriveFolderEntryInfo _folderEntry;

        #endregion

        #region Constructors

        /// <summary>
        /// Uses the protected parameterless CloudFile constructor, so Id, Name, Size and Parent
        /// stay unset here.
        /// </summary>
        public OneDriveCloudFileWrapper(Dictionary<string, OneDriveFolderEntryInfo> folderEntriesMap, OneDriveFolderEntryInfo folderEntry)
        {
            _folderEntriesMap = folderEntriesMap;
            _folderEntry = folderEntry;
        }

        #endregion
    }
}

using System;

namespace RenleNo.Library.SkyDriveApi.Objects
{
    /// <summary>
    /// A file or folder under the app's root folder, with its full path there.
    /// </summary>
    public class OneDriveFolderEntryInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string ParentId { get; set; }
        public long Size { get; set; }
        public DateTime? LastModified { get; set; }
    }
}

using System;

namespace RenleNo.Library.SkyDriveApi.Objects
{
    /// <summary>
    /// A file or folder as the service describes it; folder ids contain "folder".
    /// </summary>
    public class OneDriveFolderEntryMetadata
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string parent_id { get; set; }
        public long size { get; set; }
        public DateTime? client_updated_time { get; set; }
    }
}

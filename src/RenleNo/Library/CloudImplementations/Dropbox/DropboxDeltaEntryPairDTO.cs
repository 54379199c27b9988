/*
 * Pairs a delta entry's path with its metadata, as built by DropboxDeltaEntryJsonConverter.
 */
namespace RenleNo.Library.CloudImplementations.Dropbox
{
    public class DropboxDeltaEntryPairDTO
    {
        public string Path { get; set; }
        public DropboxDeltaEntryMetadataDTO Metadata { get; set; }
    }
}

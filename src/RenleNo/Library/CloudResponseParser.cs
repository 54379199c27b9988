/*
 * Turns one raw, untyped response item into a file system entry under a given parent.
 */
namespace RenleNo.Library
{
    public interface CloudResponseParser
    {
        CloudFileSystemEntry ParseFileSystemEntry(CloudDirectoryEntry parent, object item);
    }

}

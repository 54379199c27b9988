/*
 * A cloud folder entry, which is a file system entry that also holds its children.
 */
namespace RenleNo.Library
{
    using System.Collections.Generic;
    
    public interface CloudDirectoryEntry : CloudFileSystemEntry
    {
        IEnumerable<CloudFileSystemEntry> Children { get; set; }
    }
}

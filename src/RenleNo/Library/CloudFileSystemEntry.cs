/*
 * The common shape of a cloud file or folder: a read-only Id, editable name, size, modification
 * time and parent link, plus helpers for the full path.
 */
namespace RenleNo.Library
{
    using System;

    public interface CloudFileSystemEntry
    {
        string Id { get; }

        string Name { get; set; }
        long Size { get; set; }
        DateTime? Modified { get; set; }

        string ParentId { get; set; }
        CloudDirectoryEntry Parent { get; set; }
        
        string GetFullName();
        string GetFullNameCloudRooted();
    }
}

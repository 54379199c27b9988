/*
 * Represents a cloud folder as a file entry that also carries its child entries, which start as an
 * empty list, and whose full name is the base full name with a trailing slash added.
 */
using System;
using System.Collections.Generic;
using RenleNo.Utils;

namespace RenleNo.Library
{
    public class CloudDirectory : CloudFile, CloudDirectoryEntry
    {
        public IEnumerable<CloudFileSystemEntry> Children { get; set; }

        public CloudDirectory(string id, string name, long size, DateTime? modified, CloudDirectoryEntry parent)
            : base(id, name, size, modified, parent)
        {
            Children = new List<CloudFileSystemEntry>();
        }

        public override string GetFullName()
        {
            return base.GetFullName().IncludeTrailingSlash();
        }
    }
}

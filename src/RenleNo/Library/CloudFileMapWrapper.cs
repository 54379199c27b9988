/*
 * Derives from CloudFile and holds the caller's dictionary of CloudFileSystemEntry objects keyed
 * by string, storing the same dictionary reference it receives.
 */
using System.Collections.Generic;
using RenleNo.Library.Utils;

namespace RenleNo.Library
{
    public class CloudFileMapWrapper : CloudFile
    {
        private readonly Dictionary<string, CloudFileSystemEntry> _cloudEntriesMap;

        public CloudFileMapWrapper(Dictionary<string, CloudFileSystemEntry> cloudEntriesMap)
        {
            _cloudEntriesMap = cloudEntriesMap;
        }
    }
}

/*
 * Turns Box folder listings into CloudFile or CloudDirectory objects, either from untyped dynamic
 * JSON items or from typed DTOs returned by ParseFolderItemsResponse. Both paths apply the same
 * rules: an id of 0 gets an empty name, a missing size becomes -1, and a missing modification time
 * falls back to the current UTC time.
 */
using System;
using System.Collections.Generic;
using RenleNo.Library.CloudImplementations.Box;

namespace RenleNo.Library.CloudImplementations
{
    public class BoxCloudResponseParser : CloudResponseParser
    {
        public CloudFileSystemEntry ParseFileSystemEntry(CloudDirectoryEntry parent, dynamic item)
        {
            // long.Parse throws a FormatException when the id is not numeric.
            long id = long.Parse(item.id);
            string name = (id == 0) ? "" : item.name;
            long size = (RenleNo.Utils.Extensions.HasProperty(item, "size")) ? item.size : -1L;

            DateTime lastModified = GetModifiedAt(item) ?? DateTime.UtcNow;

            // Any type other than "file", including an unexpected one, yields a CloudDirectory.
            if (item.type == "file")
                return new CloudFile(id.ToString(), name, size, lastModified, parent);
            return new CloudDirectory(id.ToString(), name, size, lastModified, parent);
        }

        public CloudFileSystemEntry ParseFileSystemEntry(CloudDirectoryEntry parent, BoxFileSystemEntryDTO item)
        {
            long id = long.Parse(item.Id);
            string name = (id == 0) ? "" : item.Name;
            long size = item.Size ?? -1;
            DateTime lastModified = item.ContentModifiedAt ?? DateTime.UtcNow;

            if (item.Type == "file")
                return new CloudFile(id.ToString(), name, size, lastModified, parent);
            return new CloudDirectory(id.ToString(), name, size, lastModified, parent);
        }

        private static DateTime? GetModifiedAt(dynamic obj)
        {
            if (!RenleNo.Utils.Extensions.HasProperty(obj, "content_modified_at"))
                return null;

            dynamic modifiedAtStr = obj.content_modified_at;
            // A null timestamp stays null, so the caller substitutes the current UTC time.
            return (modifiedAtStr != null) ? TimeZoneInfo.ConvertTimeToUtc(modifiedAtStr) : null;
        }

        public BoxFolderItemsResponseDTO ParseFolderItemsResponse(string responseJson)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<BoxFolderItemsResponseDTO>(responseJson);
        }
    }
}

/*
 * Turns Google Drive API responses into the library's file-system entries. ParseChildren walks the
 * dynamic response's items and passes each one, with the shared parent, to ParseFileSystemEntry,
 * which builds a directory or file entry. The string-taking methods instead deserialize raw JSON
 * into typed response objects with Newtonsoft.Json.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RenleNo.Utils;
using RenleNo.Library.CloudImplementations.GoogleDrive;
using Newtonsoft.Json;

namespace RenleNo.Library.CloudImplementations
{
    public class GoogleCloudResponseParser : CloudResponseParser
    {

        public IList<CloudFileSystemEntry> ParseChildren(CloudDirectoryEntry parent, dynamic obj)
        {
           
            var list = new List<CloudFileSystemEntry>();
            foreach (var item in obj.items)
            {
                CloudFileSystemEntry entry = ParseFileSystemEntry(parent, item);

                list.Add(entry);
            }
            return list;
        }

        public CloudFileSystemEntry ParseFileSystemEntry(CloudDirectoryEntry parent, dynamic item)
        {
            var id = item.id;
            // The root folder gets an empty name whatever its title.
            var name = (id == GoogleCloud.RootFolderId) ? "" : item.title;
            // A missing fileSize gives size -1; a present one is parsed, so "2048" gives 2048.
            var size = (Extensions.HasProperty(item, "fileSize")) ? Int64.Parse(item.fileSize) : -1L;
            var modifiedDate = GetModifiedDate(item);
            // An item without a mimeType property becomes a file.
            return ((Extensions.HasProperty(item, "mimeType") && item.mimeType == GoogleCloud.MIMETYPE_FOLDER) ?
                    new CloudDirectory(id, name, size, modifiedDate, parent) as CloudFileSystemEntry :
                    new CloudFile(id, name, size, modifiedDate, parent) as CloudFileSystemEntry);
        }

        private static DateTime? GetModifiedDate(dynamic obj)
        {
            if (!Extensions.HasProperty(obj, "modifiedDate"))
                return null;

            dynamic modifiedDate = obj.modifiedDate;
            // A present but null modifiedDate also gives null; otherwise the value is converted to
            // UTC.
            return (modifiedDate != null) ? ((DateTime?)TimeZoneInfo.ConvertTimeToUtc(modifiedDate)) : null;
        }

        internal GoogleDriveChangesResponseDTO ParseChanges(string response)
        {

            return JsonConvert.DeserializeObject<GoogleDriveChangesResponseDTO>(response);

        }


        internal GoogleDriveFilesListResponseDTO ParseFilesList(string response)
        {
            return JsonConvert.DeserializeObject<GoogleDriveFilesListResponseDTO>(response);
        }

    }

}

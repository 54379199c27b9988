/*
 * Holds one delta entry's metadata as public fields whose names match the JSON keys, so Json.NET
 * fills them by name without attributes; the Dropbox wrappers read path, bytes, modified and
 * is_dir from it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenleNo.Library.CloudImplementations.Dropbox
{
    public class DropboxDeltaEntryMetadataDTO
    {
        public bool thumb_exists;
        public long bytes;
        public string mime_type;
        public DateTime modified;
        public DateTime client_mtime;
        public string path;
        public bool is_dir;
        public string hash;
        public string size;
        public string root;
        public string icon;
        public string rev;
        public long revision;
        public bool is_deleted;
        public string filename;
    }
}

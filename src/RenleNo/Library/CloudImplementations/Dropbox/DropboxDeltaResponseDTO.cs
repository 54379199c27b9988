/*
 * Maps one delta response page: the cursor, the reset and has_more flags, and the entries, parsed
 * item by item through DropboxDeltaEntryJsonConverter.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenleNo.Library.CloudImplementations.Dropbox
{
    public class DropboxDeltaResponseDTO
    {
        [JsonProperty("cursor")]
        public string Cursor { get; set; }
        [JsonProperty("reset")]
        public bool Reset { get; set; }
        [JsonProperty("has_more")]
        public bool HasMore { get; set; }
        [JsonProperty("entries", ItemConverterType = typeof(DropboxDeltaEntryJsonConverter))]
        public List<DropboxDeltaEntryPairDTO> Entries { get; set; }
        /// <summary>
        /// No attribute maps this, so Json.NET fills it only from a JSON key matching its name.
        /// </summary>
        public Dictionary<string, DropboxDeltaEntryMetadataDTO> EntriesMap { get; set; }
    }
}

/*
 * Holds one Box file or folder entry as read from JSON with Newtonsoft. The JsonProperty
 * attributes map the snake_case API fields, and the other properties rely on Newtonsoft's
 * case-insensitive name matching. The timestamps are nullable, so a date missing from a response
 * stays null rather than becoming a default date. Parent and PathCollection are deserialized as
 * nested objects that carry the parent reference and the path collection.
 */
using Newtonsoft.Json;
using System;

namespace RenleNo.Library.CloudImplementations.Box
{
    public class BoxFileSystemEntryDTO
    {
        public string Type { get; set; }
        public string Id { get; set; }

        [JsonProperty(PropertyName = "sequence_id")]
        public string SequenceId { get; set; }

        public string ETag { get; set; }
        public string SHA1 { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable so an absent size stays null instead of becoming zero; 64 bits, as files may
        /// be larger than 2 GB.
        /// </summary>
        public long? Size { get; set; }

        [JsonProperty(PropertyName = "created_at")]
        public DateTime? CreatedAt { get; set; }

        [JsonProperty(PropertyName = "modified_at")]
        public DateTime? ModifiedAt { get; set; }

        [JsonProperty(PropertyName = "trashed_at")]
        public DateTime? TrashedAt { get; set; }

        [JsonProperty(PropertyName = "content_created_at")]
        public DateTime? ContentCreatedAt { get; set; }

        [JsonProperty(PropertyName = "content_modified_at")]
        public DateTime? ContentModifiedAt { get; set; }

        [JsonProperty(PropertyName = "item_status")]
        public string ItemStatus { get; set; }

        public BoxParentDTO Parent { get; set; }

        [JsonProperty(PropertyName = "path_collection")]
        public BoxPathCollectionDTO PathCollection { get; set; }
    }
}

/*
 * The minimal Box object shape: type, id, sequence id, etag and name. Item and parent references
 * derive from it and reuse these fields.
 */
using System;

namespace RenleNo.Library.CloudImplementations.Box
{
    public class BoxMiniObjectDTO
    {
        public string Type { get; set; }
        public string Id { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "sequence_id")]
        public string SequenceId { get; set; }

        public string ETag { get; set; }
        public string Name { get; set; }
    }
}

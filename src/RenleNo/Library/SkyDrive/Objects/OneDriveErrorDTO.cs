/*
 * Maps the service's JSON error object, its "code" and "message", through Json.NET attributes.
 */
using Newtonsoft.Json;

namespace RenleNo.Library.SkyDrive.Objects
{
    public class OneDriveErrorDTO
    {
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }
}

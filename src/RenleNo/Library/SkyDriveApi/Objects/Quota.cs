using System;
using Newtonsoft.Json;

namespace RenleNo.Library.SkyDriveApi.Objects
{
    public class Quota
    {
        [JsonProperty(PropertyName = "quota")]
        public Int64 Total = 0;
        [JsonProperty(PropertyName = "available")]
        public Int64 Available = 0;
    }
}

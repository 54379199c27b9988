using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenleNo.Library.SkyDriveApi.Objects
{
    public class OneDriveFolderChildren
    {
        [JsonProperty(PropertyName = "data")]
        public List<OneDriveFolderEntryMetadata> Children { get; set; }
    }
}

using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenleNo.Library.SkyDriveApi.Objects
{
    public class From_Folder
    {
        [JsonProperty(PropertyName = "name")]
        public String name { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string id { get; set; }
    }

    public class SharedWith_Folder
    {
        [JsonProperty(PropertyName = "access")]
        public string access { get; set; }
    }

    public class Folder
    {
        [JsonProperty(PropertyName = "data")]
        public List<FolderData> Folders { get; set; }
    }

    public class From_FolderContent
    {
        public string name { get; set; }

        public string id { get; set; }
    }

    public class SharedWith_FolderContent
    {
        public string access { get; set; }
    }
}

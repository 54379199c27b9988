using System;
using Newtonsoft.Json;

namespace RenleNo.Library.CloudImplementations.Dropbox
{
    public class DropboxDeltaEntryJsonConverter : JsonConverter
    {
        #region JsonConverter Members

        public override bool CanConvert(Type objectType)
        {
            var res = objectType.Equals(typeof(DropboxDeltaEntryPairDTO));
            return res;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var path = reader.ReadAsString();
            reader.Read();
            var metadata = serializer.Deserialize<DropboxDeltaEntryMetadataDTO>(reader);
            reader.Read();

            var res = new DropboxDeltaEntryPairDTO
            {
                Path = path,
                Metadata = metadata
            };

            return res;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}

/*
 * Turns each delta entry, a JSON array of path then metadata, into a DropboxDeltaEntryPairDTO;
 * serializing back is not supported.
 */
using System;
using Newtonsoft.Json;

namespace RenleNo.Library.CloudImplementations.Dropbox
{
    public class DropboxDeltaEntryJsonConverter : JsonConverter
    {
        #region JsonConverter Members

        public override bool CanConvert(Type objectType)
        {
            return objectType.Equals(typeof(DropboxDeltaEntryPairDTO));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // ReadAsString moves from the array start to the path, Read steps to the metadata, and
            // the last Read lands on the array end so the serializer resumes at the next entry.
            var path = reader.ReadAsString();
            reader.Read();
            var metadata = serializer.Deserialize<DropboxDeltaEntryMetadataDTO>(reader);
            reader.Read();

            return new DropboxDeltaEntryPairDTO
            {
                Path = path,
                Metadata = metadata
            };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}

/*
 * Helpers that write an object to a stream as JSON and read it back with Newtonsoft.Json, and that
 * add query parameters to an address.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace RenleNo.Utils
{
    public static class Tools
    {
        /// <summary>
        /// The object as JSON in a new stream at position 0.
        /// </summary>
        public static Stream SerializeToStream(object obj)
        {
            var stream = new MemoryStream();
            // The writer is flushed but not disposed, because disposing it would also close the
            // MemoryStream that is returned.
            var writer = new StreamWriter(stream);
            new JsonSerializer().Serialize(writer, obj);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Throws when the stream does not hold a T.
        /// </summary>
        public static T DeserializeFromStream<T>(Stream stream)
        {
            var reader = new JsonTextReader(new StreamReader(stream));
            // MissingMemberHandling.Error makes a JSON property with no matching member on T throw
            // rather than be skipped; a JSON null gives a null obj, which the check below reports.
            var obj = new JsonSerializer { MissingMemberHandling = MissingMemberHandling.Error }.Deserialize<T>(reader);
            if (obj == null)
            {
                throw new InvalidDataException("The stream holds no " + typeof(T).Name + ".");
            }
            return obj;
        }

        public static string ConcatAdditionalGetParametersToURL(string url, IDictionary<string, string> additionalGetParameters)
        {
            return additionalGetParameters == null ? url : url.BuildGetUrl(additionalGetParameters);
        }
    }
}

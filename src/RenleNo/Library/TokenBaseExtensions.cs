/*
 * Serializes a token as JSON into an in-memory stream and rewinds it so callers read from the
 * start.
 */
using Newtonsoft.Json;
using System.IO;

namespace RenleNo.Library
{
    public static class TokenBaseExtensions
    {
        public static Stream ToStream(this TokenBase token)
        {
            var stream = new MemoryStream();
            var sw = new StreamWriter(stream);
            var serializer = new JsonSerializer();
            serializer.Serialize(sw, token);
            // Flush moves the writer's buffered text into the MemoryStream. The writer is left
            // undisposed because disposing it would close the returned stream.
            sw.Flush();
            stream.Position = 0;
            return stream;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenleNo.Utils
{
    public static class Extensions
    {
        /// <summary>
        /// An empty path becomes "/".
        /// </summary>
        public static string IncludeLeadingSlash(this string path)
        {
            return path.StartsWith("/") ? path : "/" + path;
        }

        public static string IncludeTrailingSlash(this string path)
        {
            return path.EndsWith("/") ? path : path + "/";
        }

        public static string IncludeTrailingBackslash(this string path)
        {
            return path.EndsWith("\\") ? path : path + "\\";
        }

        /// <summary>
        /// Splits at the last slash, after dropping a trailing one: "/CloudClipboard/a.txt" gives
        /// "/CloudClipboard" and "a.txt", "/CloudClipboard/" gives "/" and "CloudClipboard".
        /// </summary>
        public static void ExtractPathElements(this string path, out string folderPath, out string name)
        {
            var trimmed = path.EndsWith("/") ? path.Substring(0, path.Length - 1) : path;
            var lastSlash = trimmed.LastIndexOf('/');
            folderPath = lastSlash > 0 ? trimmed.Substring(0, lastSlash) : "/";
            name = trimmed.Substring(lastSlash + 1);
        }

        public static IEnumerable<string> GetFolderParts(this string path)
        {
            return path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static byte[] ToByteArray(this Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Appends the parameters as a query, in their order, with the values encoded.
        /// </summary>
        public static string BuildGetUrl(this string url, IDictionary<string, string> parameters)
        {
            return url + (url.Contains("?") ? "&" : "?") + parameters.FormatData();
        }

        /// <summary>
        /// The parameters as a form body: key=value pairs joined by "&amp;", values encoded.
        /// </summary>
        public static string FormatData(this IDictionary<string, string> data)
        {
            return string.Join("&", data.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value ?? "")));
        }

        /// <summary>
        /// Works on parsed JSON (ExpandoObject) as well as on plain objects.
        /// </summary>
        public static bool HasProperty(this object obj, string name)
        {
            var dictionary = obj as IDictionary<string, object>;
            return dictionary != null ? dictionary.ContainsKey(name) : obj.GetType().GetProperty(name) != null;
        }
    }
}

/*
 * HTTP client abstraction offering POST of bytes, strings or multipart data, PUT of bytes or a
 * stream, GET as bytes or a string, and DELETE. Every method reports its status through an out
 * AppOrCloudInitializationResult. Headers are optional for POST and GET but required for PUT and
 * DELETE. Only the PUT overloads accept a CancellationToken.
 */
namespace RenleNo.Utils.Web
{
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    public interface Web
    {
        string Post(string url, byte[] data, out AppOrCloudInitializationResult result, IDictionary<string, string> headers = null);

        string PostString(string url, string data, out AppOrCloudInitializationResult result, IDictionary<string, string> headers = null);

        string Put(string url, byte[] data, IDictionary<string, string> headers, CancellationToken cancellation, out AppOrCloudInitializationResult result);

        string Put(string url, Stream dataStream, IDictionary<string, string> headers, CancellationToken cancellation, out AppOrCloudInitializationResult result);

        byte[] Get(string url, out AppOrCloudInitializationResult result, IDictionary<string, string> headers = null);

        string GetString(string url, out AppOrCloudInitializationResult result, IDictionary<string, string> headers = null);

        string MultiPartPost(string url, IDictionary<string, object> data, out AppOrCloudInitializationResult result, IDictionary<string, string> headers = null);

        void Delete(string url, IDictionary<string, string> headers, out AppOrCloudInitializationResult result);
    }
}

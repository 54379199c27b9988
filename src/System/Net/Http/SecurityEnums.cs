/*
 * HTTP option enums for client certificate mode, the point at which a response completes, and
 * internal parse outcomes.
 */
namespace System.Net.Http
{
    public enum ClientCertificateOption
    {
        Manual,
        Automatic
    }

    public enum HttpCompletionOption
    {
        ResponseContentRead,

        ResponseHeadersRead
    }

    internal enum HttpParseResult
    {
        Parsed,

        NotParsed,

        InvalidFormat
    }
}

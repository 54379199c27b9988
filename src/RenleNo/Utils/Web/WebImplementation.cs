/*
 * Each public call becomes one Send. Send builds an HttpWebRequest for the mapped address, copies
 * any body stream into it, and reads the whole answer into bytes, which the string methods decode
 * as UTF-8. Send follows redirects by building a fresh request for each Location, and it turns
 * cancellation, connection failures and non-2xx answers into an AppOrCloudInitializationResult.
 * CreateRequest moves the headers that HttpWebRequest accepts only as properties onto those
 * properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace RenleNo.Utils.Web
{
    /// <summary>
    /// Web over HttpWebRequest. A call that gets no answer reports CouldnotConnectWeb, one that is
    /// refused with 400 or 401 reports AuthenticationException, any other failure InternalError;
    /// the string and byte results are then null. Redirects are followed here, so that each
    /// address goes through MapServiceUrl.
    /// </summary>
    public class WebImplementation : Web
    {
        /// <summary>
        /// The environment variable that sends requests for https://HOST/PATH to
        /// {its value}/HOST/PATH instead, such as to a stand-in server; when it is not set, the
        /// services themselves are used.
        /// </summary>
        public const string ServiceUrlVariable = "CLOUDCLIPBOARD_SERVICE_URL";

        /// <summary>
        /// After the fifth redirect, the answer is handled like any other, so a further 3xx ends as
        /// InternalError.
        /// </summary>
        private const int MaxRedirects = 5;

        private readonly ILog _logger;

        public WebImplementation(ILog logger)
        {
            _logger = logger;
        }

        public static string MapServiceUrl(string url)
        {
            const string https = "https://";
            var serviceUrl = Environment.GetEnvironmentVariable(ServiceUrlVariable);
            if (string.IsNullOrEmpty(serviceUrl) || !url.StartsWith(https, StringComparison.OrdinalIgnoreCase))
            {
                return url;
            }
            return serviceUrl.TrimEnd('/') + "/" + url.Substring(https.Length);
        }

        public string Post(string url, byte[] data, out AppOrCloudInitializationResult result, IDictionary<string, string> headers = null)
        {
            // data must not be null: new MemoryStream(null) throws to the caller before any
            // request is made.
            return ToText(Send("POST", url, headers, new MemoryStream(data), null, CancellationToken.None, out result));
        }

        /// <summary>
        /// The data goes as a form body unless the headers name another Content-Type.
        /// </summary>
        public string PostString(string url, string data, out AppOrCloudInitializationResult result, IDictionary<string, string> additionalHeaders = null)
        {
            // A null string is sent as an empty body.
            var body = new MemoryStream(Encoding.UTF8.GetBytes(data ?? ""));
            return ToText(Send("POST", url, additionalHeaders, body, "application/x-www-form-urlencoded", CancellationToken.None, out result));
        }

        public string Put(string url, byte[] data, IDictionary<string, string> headers, CancellationToken cancellation, out AppOrCloudInitializationResult result)
        {
            return Put(url, new MemoryStream(data), headers, cancellation, out result);
        }

        /// <summary>
        /// Sends the whole stream from its start, so a retry may pass the same stream again.
        /// </summary>
        public string Put(string url, Stream dataStream, IDictionary<string, string> headers, CancellationToken cancellation, out AppOrCloudInitializationResult result)
        {
            // Send seeks the stream to 0 and reads its Length, so the stream must support seeking.
            return ToText(Send("PUT", url, headers, dataStream, null, cancellation, out result));
        }

        public byte[] Get(string url, out AppOrCloudInitializationResult result, IDictionary<string, string> headers = null)
        {
            return Send("GET", url, headers, null, null, CancellationToken.None, out result);
        }

        public string GetString(string url, out AppOrCloudInitializationResult result, IDictionary<string, string> headers = null)
        {
            return ToText(Get(url, out result, headers));
        }

        /// <summary>
        /// Sends a multipart form: FileParameter values as files, any other value as text.
        /// </summary>
        public string MultiPartPost(string url, IDictionary<string, object> data, out AppOrCloudInitializationResult result, IDictionary<string, string> headers = null)
        {
            // A fresh GUID in the boundary keeps the boundary from turning up inside a part by
            // chance.
            var boundary = "----CloudClipboard" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            Action<string> write = text => { var bytes = Encoding.UTF8.GetBytes(text); body.Write(bytes, 0, bytes.Length); };
            foreach (var part in data)
            {
                var file = part.Value as FileParameter;
                // Each part is the boundary line, a Content-Disposition naming the key, a blank
                // line, the content, then CRLF; for example, key note with value 5 gives the lines
                // --boundary, the disposition with name="note", an empty line, and 5.
                write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + part.Key + "\"");
                if (file != null)
                {
                    write("; filename=\"" + file.FileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    body.Write(file.File, 0, file.File.Length);
                }
                else
                {
                    // Convert.ToString gives an empty string for null, so a null value becomes an
                    // empty text part.
                    write("\r\n\r\n" + Convert.ToString(part.Value));
                }
                write("\r\n");
            }
            // The boundary with two extra dashes after it closes the form.
            write("--" + boundary + "--\r\n");

            // Any Content-Type the caller passed is dropped, whatever its letter case, because the
            // header that goes out must name this boundary. The caller's dictionary is copied, not
            // changed.
            var multipartHeaders = (headers ?? new Dictionary<string, string>())
                .Where(h => !h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                .ToDictionary(h => h.Key, h => h.Value);
            multipartHeaders["Content-Type"] = "multipart/form-data; boundary=" + boundary;
            // No default Content-Type is passed, since the headers already hold the multipart one.
            return ToText(Send("POST", url, multipartHeaders, body, null, CancellationToken.None, out result));
        }

        public void Delete(string url, IDictionary<string, string> headers, out AppOrCloudInitializationResult result)
        {
            Send("DELETE", url, headers, null, null, CancellationToken.None, out result);
        }

        private static string ToText(byte[] body)
        {
            return body == null ? null : Encoding.UTF8.GetString(body);
        }

        private static HttpWebRequest CreateRequest(string method, string url, IDictionary<string, string> headers, string defaultContentType)
        {
            var request = (HttpWebRequest)WebRequest.Create(MapServiceUrl(url));
            request.Method = method;
            // With AllowAutoRedirect false, a 3xx comes back as a response instead of being
            // followed, so Send can map each Location itself.
            request.AllowAutoRedirect = false;
            request.ContentType = defaultContentType;
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                // These names are restricted headers that HttpWebRequest accepts only through its
                // properties; putting them in Headers throws ArgumentException.
                switch (header.Key.ToLowerInvariant())
                {
                    case "content-type": request.ContentType = header.Value; break;
                    case "user-agent": request.UserAgent = header.Value; break;
                    case "accept": request.Accept = header.Value; break;
                    // The header's value is ignored: any Accept-Encoding turns on gzip and
                    // deflate, which sends a matching Accept-Encoding and decodes the answer.
                    case "accept-encoding": request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate; break;
                    default: request.Headers[header.Key] = header.Value; break;
                }
            }
            return request;
        }

        private byte[] Send(string method, string url, IDictionary<string, string> headers, Stream body, string defaultContentType, CancellationToken cancellation, out AppOrCloudInitializationResult result)
        {
            try
            {
                // Each pass sends one request. A redirect starts the next pass with the new url,
                // so the request is rebuilt and mapped again.
                for (var redirects = 0; ; redirects++)
                {
                    var request = CreateRequest(method, url, headers, defaultContentType);
                    if (body != null)
                    {
                        // Rewinding lets a stream read by an earlier call be sent whole again.
                        // Content-Length has to be set before GetRequestStream opens the body.
                        body.Seek(0, SeekOrigin.Begin);
                        request.ContentLength = body.Length;
                        using (var requestStream = request.GetRequestStream())
                        {
                            var buffer = new byte[64 * 1024];
                            int read;
                            while ((read = body.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                // Cancellation is checked once per 64 KB chunk and only while the
                                // body is sent; waiting for the answer cannot be cancelled.
                                cancellation.ThrowIfCancellationRequested();
                                requestStream.Write(buffer, 0, read);
                            }
                        }
                    }

                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        var status = (int)response.StatusCode;
                        var location = response.Headers["Location"];
                        if (status / 100 == 3 && location != null && redirects < MaxRedirects)
                        {
                            url = new Uri(new Uri(url), location).ToString();
                            // The follow-up request is always a GET with no body, whatever the
                            // first method was.
                            method = "GET";
                            body = null;
                            continue;
                        }

                        // A 3xx that is not followed, because it has no Location or the limit is
                        // reached, ends here as InternalError.
                        if (status / 100 != 2)
                        {
                            _logger.Log("WebImplementation: {0} {1} answered {2}", method, url, status);
                            result = AppOrCloudInitializationResult.InternalError;
                            return null;
                        }

                        result = AppOrCloudInitializationResult.Ok;
                        using (var responseStream = response.GetResponseStream())
                        {
                            return responseStream.ToByteArray();
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // A cancel during the body copy gives CancelRequested and null; no answer is read.
                result = AppOrCloudInitializationResult.CancelRequested;
                return null;
            }
            catch (WebException ex)
            {
                // For 4xx and 5xx answers HttpWebRequest throws a WebException with the response
                // attached. A null Response means no HTTP answer came at all, for example after a
                // failed name lookup or connection, or a timeout.
                var response = ex.Response as HttpWebResponse;
                if (response == null)
                {
                    _logger.Log("WebImplementation: {0} {1} got no answer: {2}", method, url, ex.Message);
                    result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                    return null;
                }

                var status = response.StatusCode;
                // The refused answer is closed so its connection is released; its body is never
                // read.
                response.Close();
                _logger.Log("WebImplementation: {0} {1} was refused: {2}", method, url, (int)status);
                // Only 400 and 401 count as sign-in problems; for example, 403 or 500 give
                // InternalError.
                result = status == HttpStatusCode.BadRequest || status == HttpStatusCode.Unauthorized
                    ? AppOrCloudInitializationResult.AuthenticationException
                    : AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }
    }
}

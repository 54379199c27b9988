/*
 * Sends HTTP GET, POST, PUT and DELETE requests and reports each outcome through an out
 * AppOrCloudInitializationResult instead of letting exceptions escape. Every request is built by
 * CreateWebRequest. GET and POST read the body as text and deserialize it with Json.NET into the
 * caller's type, while the download methods copy it into memory or a temporary file. The catch
 * blocks share one mapping: a WebException with an HTTP response becomes AuthenticationException,
 * one without a response becomes CouldnotConnectWeb, a JSON failure becomes
 * AuthenticationException, and anything else becomes InternalError, with null, default or false
 * returned.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using RenleNo.Library.SkyDrive.Objects;
using RenleNo.Utils;
using RenleNo.Utils.IO;
using RenleNo.Utils.Logging;
using Newtonsoft.Json;

namespace RenleNo.Library.SkyDriveApi.Utils
{
    class SkyDriveWebHelper
    {
        /// <summary>
        /// On success the whole body is read as one string and deserialized into T; on any failure
        /// result holds the reason and null is returned.
        /// </summary>
        public static T ProcessGetRequest<T>(string url, out AppOrCloudInitializationResult result) where T : class
        {
            try
            {
                var responseString = string.Empty;
                var httpRequest = CreateWebRequest(url, "GET");

                // GetResponse throws a WebException for HTTP error statuses, so reaching the next
                // line means the server answered with a success status.
                var response = httpRequest.GetResponse() as HttpWebResponse;
                using (var stream = new StreamReader(response.GetResponseStream()))
                {
                    responseString = stream.ReadToEnd();
                }

                var stronglyTypedResult = JsonConvert.DeserializeObject<T>(responseString);
                result = AppOrCloudInitializationResult.Ok;

                return stronglyTypedResult;
            }
            catch (WebException ex)
            {
                if (ex.Response is HttpWebResponse)
                {
                    // Any HTTP error status, not only 401, is reported as an authentication
                    // failure.
                    result = AppOrCloudInitializationResult.AuthenticationException;
                }
                else
                {
                    // No HTTP response at all, such as a name-resolution or connection failure, is
                    // reported as the service being unreachable.
                    result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                }
                return default(T);
            }
            catch (JsonException)
            {
                // A body that is not valid JSON for T is reported the same way as an HTTP error
                // status.
                result = AppOrCloudInitializationResult.AuthenticationException;
                return default(T);
            }
            catch (Exception)
            {
                result = AppOrCloudInitializationResult.InternalError;
                return default(T);
            }
        }

        /// <summary>
        /// Only success or failure is reported; the response body is never read, and Close releases
        /// the connection.
        /// </summary>
        public static void ProcessDeleteRequest(string url, out AppOrCloudInitializationResult result)
        {
            try
            {
                var httpRequest = CreateWebRequest(url, "DELETE");

                httpRequest.GetResponse().Close();
                result = AppOrCloudInitializationResult.Ok;
            }
            catch (WebException ex)
            {
                if (ex.Response is HttpWebResponse)
                {
                    result = AppOrCloudInitializationResult.AuthenticationException;
                }
                else
                {
                    result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                }
            }
            catch (Exception)
            {
                result = AppOrCloudInitializationResult.InternalError;
            }
        }

        /// <summary>
        /// Picks the Content-Type of a POST body: Json sends application/json and Url sends
        /// application/x-www-form-urlencoded.
        /// </summary>
        public enum RequestContentType
        {
            Json,
            Url,
        }

        /// <summary>
        /// postBody is sent exactly as given, so it must already be encoded to match
        /// requestContentType; error handling matches ProcessGetRequest.
        /// </summary>
        public static T ProcessPostRequest<T>(string url, string postBody, RequestContentType requestContentType, out AppOrCloudInitializationResult result) where T : class
        {
            try
            {
                var responseString = string.Empty;
                var httpRequest = CreateWebRequest(url, "POST");

                var utf8Encoding = new UTF8Encoding();

                var requestBytes = utf8Encoding.GetBytes(postBody);

                httpRequest.ContentType = requestContentType == RequestContentType.Json
                    ? "application/json"
                    : "application/x-www-form-urlencoded";
                
                // ContentLength counts encoded bytes, not characters: the body 'é=1' is 3
                // characters but 4 UTF-8 bytes, and the server reads exactly this many.
                httpRequest.ContentLength = requestBytes.Length;

                // The body has to be fully written and the request stream closed before
                // GetResponse is called, or the request is not complete.
                using (var requestStream = httpRequest.GetRequestStream())
                {
                    requestStream.Write(requestBytes, 0, requestBytes.Length);
                }

                // Disposing the response frees its connection for the next request.
                using (var response = (HttpWebResponse) httpRequest.GetResponse())
                using (var stream = new StreamReader(response.GetResponseStream()))
                {
                    responseString = stream.ReadToEnd();
                }

                var stronglyTypedResult = JsonConvert.DeserializeObject<T>(responseString);
                result = AppOrCloudInitializationResult.Ok;

                return stronglyTypedResult;
            }
            catch (WebException ex)
            {
                if (ex.Response is HttpWebResponse)
                {
                    result = AppOrCloudInitializationResult.AuthenticationException;
                }
                else
                {
                    result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                }
                return default(T);
            }
            catch (JsonException)
            {
                result = AppOrCloudInitializationResult.AuthenticationException;
                return default(T);
            }
            catch (Exception)
            {
                result = AppOrCloudInitializationResult.InternalError;
                return default(T);
            }
        }

        /// <summary>
        /// Uses Json.NET's default settings, so properties keep their declared names and null
        /// members are written out.
        /// </summary>
        public static string SerializeObjectToJSONString(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Serializes requestData to JSON and uploads it through ProcessPutRequest with the given
        /// headers, returning that method's bool and result.
        /// </summary>
        public static bool ProcessPutJSONRequest(string url, object requestData, System.Collections.Generic.Dictionary<string, string> headers, out AppOrCloudInitializationResult result)
        {
            var body = SerializeObjectToJSONString(requestData);
            using (var memoryStream = new MemoryStream())
            using (var streamWriter = new StreamWriter(memoryStream))
            {
                streamWriter.Write(body);
                // Flush moves the text buffered in the writer into memoryStream; without it a
                // short body would leave the stream empty and ContentLength at 0.
                streamWriter.Flush();

                memoryStream.Seek(0, SeekOrigin.Begin);

                // The upload runs inside the using blocks, so both streams stay open until the
                // request has completed.
                return ProcessPutRequest(url, memoryStream, "application/json", headers, out result);

            }
        }

        /// <summary>
        /// Same upload with no extra headers.
        /// </summary>
        public static bool ProcessPutRequest(string uploadUri, Stream fileStream, string contentType, out AppOrCloudInitializationResult result)
        {
            return ProcessPutRequest(uploadUri, fileStream, contentType, null, out result);
        }

        /// <summary>
        /// Sends the whole of fileStream with PUT and returns true only when the service answers
        /// 200 OK or 201 Created; result holds the reason for any false return.
        /// </summary>
        public static bool ProcessPutRequest(string uploadUri, Stream fileStream, string contentType, System.Collections.Generic.Dictionary<string, string> headers, out AppOrCloudInitializationResult result)
        { 
            try
            {
                var httpRequest = CreateWebRequest(uploadUri, "PUT");

                if (headers != null)
                {
                    foreach (var headerName in headers.Keys)
                    {
                        var headerValue = headers[headerName];
                        // WebHeaderCollection rejects restricted headers such as Content-Type or
                        // Content-Length here with an exception that lands in the general catch as
                        // InternalError, so those are set through the properties below.
                        httpRequest.Headers.Add(headerName, headerValue);
                    }
                } 

                if (!string.IsNullOrEmpty(contentType))
                {
                    httpRequest.ContentType = contentType;
                }

                // Reading Length needs a stream that supports it; a stream that does not throws
                // here, which maps to InternalError.
                httpRequest.ContentLength = fileStream.Length;
                // The connection is closed after this request instead of being kept for reuse.
                httpRequest.KeepAlive = false;

                using (var requestStream = httpRequest.GetRequestStream())
                {
                    if (fileStream.CanSeek)
                    {
                        // Rewinding sends the full content even if the caller has already read
                        // from or written to the stream, as ProcessPutJSONRequest does.
                        fileStream.Seek(0, SeekOrigin.Begin);
                    }
                    fileStream.CopyTo(requestStream);
                }

                using (var response = httpRequest.GetResponse() as HttpWebResponse)
                {
                    if (response != null)
                    {
                        // Any other success code, for example 202 Accepted or 204 No Content,
                        // falls through to AuthenticationException with false, because error
                        // statuses throw instead of arriving here.
                        if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
                        {
                            result = AppOrCloudInitializationResult.Ok;
                            return true;
                        }
                        response.Close();
                    }
                }

                result = AppOrCloudInitializationResult.AuthenticationException;
                return false;
            }
            catch (WebException ex)
            {
                LogManager.Logger.Log("SkyDriveWebHelper.ProcessPutRequest WebException");
                LogManager.Logger.Log(ex);
                if (ex.Response is HttpWebResponse)
                {
                    // Reads and parses the JSON error body of the failed response before the
                    // result is set.
                    RetrieveOneDriveErrorFromResponse(ex.Response);
                    result = AppOrCloudInitializationResult.AuthenticationException;
                }
                else
                {
                    result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                }
                return false;
            }
            catch (JsonException ex)
            {
                LogManager.Logger.Log("SkyDriveWebHelper.ProcessPutRequest JsonException");
                LogManager.Logger.Log(ex);
                result = AppOrCloudInitializationResult.AuthenticationException;
                return false;
            }
            catch (Exception ex)
            {
                LogManager.Logger.Log("SkyDriveWebHelper.ProcessPutRequest Exception");
                LogManager.Logger.Log(ex);
                result = AppOrCloudInitializationResult.InternalError;
                return false;
            }
        }

        /// <summary>
        /// Returns null unless the response is JSON with a non-empty body that parses.
        /// </summary>
        private static OneDriveErrorDTO RetrieveOneDriveErrorFromResponse(System.Net.WebResponse response)
        {
            // Matching on '/json' also accepts content types with parameters, such as
            // application/json; charset=utf-8.
            if (response.ContentType.Contains("/json"))
            {
                var sr = new StreamReader(response.GetResponseStream());
                var responseBody = sr.ReadToEnd();
                if (!string.IsNullOrEmpty(responseBody))
                {
                    try
                    {
                        // The error details are taken from the Error member of the wrapper object
                        // parsed from the body.
                        var errorWrapper = JsonConvert.DeserializeObject<OneDriveErrorWrapperDTO>(responseBody);
                        return errorWrapper.Error;
                    }
                    catch (JsonException)
                    {
                        return null;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Downloads the whole response body into a new MemoryStream; a response that is not an
        /// HttpWebResponse is reported as AuthenticationException with null.
        /// </summary>
        public static MemoryStream ProcessGetMemoryStreamRequest(string downloadUri, out AppOrCloudInitializationResult result)
        {
            try
            {
                var httpRequest = CreateWebRequest(downloadUri, "GET");

                var response = httpRequest.GetResponse() as HttpWebResponse;
                if (response == null)
                {
                    result = AppOrCloudInitializationResult.AuthenticationException;
                    return null;
                }

                var memoryStream = new MemoryStream();
                // Closing the response stream frees the connection for the next request.
                using (var stream = response.GetResponseStream())
                {
                    stream.CopyTo(memoryStream);
                }

                result = AppOrCloudInitializationResult.Ok;

                return memoryStream;
            }
            catch (WebException ex)
            {
                if (ex.Response is HttpWebResponse)
                {
                    result = AppOrCloudInitializationResult.AuthenticationException;
                }
                else
                {
                    result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                }
                return null;
            }
            catch (JsonException)
            {
                result = AppOrCloudInitializationResult.AuthenticationException;
                return null;
            }
            catch (Exception)
            {
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }

        /// <summary>
        /// Every request is created here: the URL first goes through MapServiceUrl, and gzip or
        /// deflate response bodies are decompressed automatically before callers read them.
        /// </summary>
        private static HttpWebRequest CreateWebRequest(string url, string method)
        {
            var httpRequest = WebRequest.Create(RenleNo.Utils.Web.WebImplementation.MapServiceUrl(url)) as HttpWebRequest;
            httpRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            httpRequest.Method = method;
            return httpRequest;
        }

        /// <summary>
        /// Downloads the body into a new temporary file and returns it wrapped and rewound to
        /// position 0; the caller owns the returned stream and should dispose it.
        /// </summary>
        public static Stream ProcessGetTempFileStreamRequest(string downloadUri, out AppOrCloudInitializationResult result)
        {
            try
            {
                var httpRequest = CreateWebRequest(downloadUri, "GET");

                var response = httpRequest.GetResponse() as HttpWebResponse;
                if (response == null)
                {
                    result = AppOrCloudInitializationResult.AuthenticationException;
                    return null;
                }

                // On a failure after this point the temp file is closed and deleted and null is
                // returned.
                var tempFileName = Path.GetTempFileName();

                // GetTempFileName has already created an empty file at this path, and File.Create
                // opens it again, truncating it.
                var fs = File.Create(tempFileName);
                var wrapper = new TempFileStreamWrapper(fs);

                using (var stream = response.GetResponseStream())
                {
                    try
                    {
                        stream.CopyTo(wrapper);
                    }
                    catch
                    {
                        // Disposing before the rethrow releases the file handle; the rethrown
                        // exception is then mapped to a result by the outer catch blocks.
                        wrapper.Dispose();
                        throw;
                    }
                    // Rewinding lets the caller read the downloaded content from the start.
                    wrapper.Seek(0, SeekOrigin.Begin);
                }

                result = AppOrCloudInitializationResult.Ok;

                return wrapper;
            }
            catch (WebException ex)
            {
                if (ex.Response is HttpWebResponse)
                {
                    result = AppOrCloudInitializationResult.AuthenticationException;
                }
                else
                {
                    result = AppOrCloudInitializationResult.CouldnotConnectWeb;
                }
                return null;
            }
            catch (JsonException)
            {
                result = AppOrCloudInitializationResult.AuthenticationException;
                return null;
            }
            catch (Exception)
            {
                result = AppOrCloudInitializationResult.InternalError;
                return null;
            }
        }
    }
}

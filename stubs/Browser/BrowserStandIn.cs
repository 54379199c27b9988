// Stand-in for the sign-in browser, since Mono has no browser engine here. It does what the
// sign-in window does, without a window: it hands each address to the response catcher before
// loading it, requests it through the service URL setting (CLOUDCLIPBOARD_SERVICE_URL) without
// following redirects, and follows each Location itself until the catcher has the answer. With
// no answer and no redirect left, the sign-in counts as closed by the user. Tests and tries hand
// it to CloudManager in place of SignInForm.
using System;
using System.Drawing;
using System.Net;
using RenleNo.Library;
using RenleNo.Library.CloudImplementations;
using RenleNo.Library.CloudImplementations.GoogleDrive;
using RenleNo.Utils.Web;

namespace CloudClipboard
{
    public class BrowserStandIn : IWebBrowserAuthenticator, ISkyDriveAuthentificator
    {
        private const int MaxRedirects = 10;

        public string AuthentificationResult { get; set; }

        public string Authorize(string url, IWebBrowserAuthenticatorResponseCatcher responseCatcher, Size initialBrowserWindowSize)
        {
            var address = url;
            for (var redirects = 0; address != null && redirects <= MaxRedirects; redirects++)
            {
                if (responseCatcher.CheckAuthorized(address))
                {
                    return responseCatcher.ResponseCode;
                }

                var request = (HttpWebRequest)WebRequest.Create(WebImplementation.MapServiceUrl(address));
                request.AllowAutoRedirect = false;
                try
                {
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        var location = response.Headers["Location"];
                        address = location == null ? null : new Uri(new Uri(address), location).ToString();
                    }
                }
                catch (WebException)
                {
                    address = null;
                }
            }
            return null;
        }

        /// <summary>
        /// The OneDrive sign-in answers like the Google one: a code, or an error.
        /// </summary>
        public bool ShowAuthentificationDialog(string url)
        {
            AuthentificationResult = Authorize(url, new GoogleDriveAuthResponseCatcher(), new Size(700, 533));
            return AuthentificationResult != null;
        }
    }
}

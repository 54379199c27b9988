using System;
using System.Web;

namespace RenleNo.Library.CloudImplementations.GoogleDrive
{
    /// <summary>
    /// Catches the OAuth 2 redirect: it carries either the authorization code or an error.
    /// </summary>
    public class GoogleDriveAuthResponseCatcher : IWebBrowserAuthenticatorResponseCatcher
    {
        public string ResponseCode { get; private set; }

        public bool CheckAuthorized(string responseUrl)
        {
            Uri uri;
            if (!Uri.TryCreate(responseUrl, UriKind.Absolute, out uri))
            {
                return false;
            }

            var query = HttpUtility.ParseQueryString(uri.Query);
            if (query["code"] != null)
            {
                ResponseCode = query["code"];
                return true;
            }

            // An error, such as access_denied, ends the sign-in without a code.
            return query["error"] != null;
        }
    }
}

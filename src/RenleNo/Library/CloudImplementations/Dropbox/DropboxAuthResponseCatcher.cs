using System;
using System.Web;

namespace RenleNo.Library.CloudImplementations.Dropbox
{
    /// <summary>
    /// Catches the OAuth 1 callback: the approved request token comes back with the user's uid;
    /// a refusal comes back as not_approved=true.
    /// </summary>
    public class DropboxAuthResponseCatcher : IWebBrowserAuthenticatorResponseCatcher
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
            if (query["uid"] != null && query["oauth_token"] != null)
            {
                ResponseCode = query["oauth_token"];
                return true;
            }

            return query["not_approved"] == "true";
        }
    }
}

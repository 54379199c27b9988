namespace RenleNo.Library
{
    using System.Drawing;

    public interface IWebBrowserAuthenticator
    {
        /// <summary>
        /// Named arguments must use the exact parameter name reponseCatcher.
        /// </summary>
        string Authorize(string url, IWebBrowserAuthenticatorResponseCatcher reponseCatcher, Size initialBrowserWindowSize);
    }
}

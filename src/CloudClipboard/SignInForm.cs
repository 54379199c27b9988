using System;
using System.Drawing;
using System.Windows.Forms;
using RenleNo.Library;
using RenleNo.Library.CloudImplementations;
using RenleNo.Library.CloudImplementations.GoogleDrive;
using RenleNo.Utils;
using RenleNo.Utils.Logging;

namespace CloudClipboard
{
    /// <summary>
    /// The sign-in window: a browser on the service's sign-in page. Each address it is about to
    /// load, the first one too, goes to the response catcher first, and once the catcher has the
    /// answer the window closes with it; closed by the user, it answers nothing.
    /// </summary>
    public class SignInForm : Form, IWebBrowserAuthenticator, ISkyDriveAuthentificator
    {
        private IWebBrowserAuthenticatorResponseCatcher _responseCatcher;
        private string _response;

        public SignInForm()
        {
            Text = "Sign in";
            StartPosition = FormStartPosition.CenterScreen;
        }

        public string AuthentificationResult { get; set; }

        public string Authorize(string url, IWebBrowserAuthenticatorResponseCatcher responseCatcher, Size initialBrowserWindowSize)
        {
            // The first address may already carry the answer, as Dropbox's does.
            if (responseCatcher.CheckAuthorized(url))
            {
                return responseCatcher.ResponseCode;
            }

            string response = null;
            ThreadManager.Instance.InvokeUI(() =>
            {
                _responseCatcher = responseCatcher;
                _response = null;
                ClientSize = initialBrowserWindowSize;
                WebBrowser browser = null;
                try
                {
                    browser = new WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };
                    browser.Navigating += Browser_Navigating;
                    Controls.Add(browser);
                    browser.Navigate(url);
                    ShowDialog();
                    response = _response;
                }
                catch (Exception ex)
                {
                    LogManager.Logger.Log("SignInForm: the browser could not show the sign-in page:");
                    LogManager.Logger.Log(ex);
                }
                finally
                {
                    if (browser != null)
                    {
                        Controls.Remove(browser);
                        browser.Dispose();
                    }
                }
            });
            return response;
        }

        /// <summary>
        /// The OneDrive sign-in answers like the Google one: a code, or an error.
        /// </summary>
        public bool ShowAuthentificationDialog(string url)
        {
            AuthentificationResult = Authorize(url, new GoogleDriveAuthResponseCatcher(), new Size(700, 533));
            return AuthentificationResult != null;
        }

        private void Browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (_responseCatcher.CheckAuthorized(e.Url.ToString()))
            {
                e.Cancel = true;
                _response = _responseCatcher.ResponseCode;
                DialogResult = DialogResult.OK;
            }
        }
    }
}

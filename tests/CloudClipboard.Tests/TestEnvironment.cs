using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using RenleNo.Library;
using RenleNo.Utils.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CloudClipboard.Tests
{
    /// <summary>
    /// A fresh app-data folder (Mono reads it from XDG_DATA_HOME) and a fresh Dropbox folder.
    /// </summary>
    public static class TestEnvironment
    {
        public static string RepositoryRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "stubs", "standin_server.py")))
                {
                    dir = dir.Parent;
                }
                return dir.FullName;
            }
        }

        public static string NewTempFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), "cloudclipboard-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Makes the program keep its config, tokens and licence files in a new folder.
        /// </summary>
        public static string UseNewAppData()
        {
            var path = NewTempFolder();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", path);
            return Path.Combine(path, "CloudClipboard");
        }

        /// <summary>
        /// The key SysTokenManager encrypts the token files with.
        /// </summary>
        public static string TokenSerial
        {
            get { return Environment.MachineName + Environment.OSVersion + Environment.ProcessorCount + Environment.UserName; }
        }
    }

    /// <summary>
    /// Runs stubs/standin_server.py on a free port and points the service URL setting at it.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly Process _process;

        public StandInServer(string version = null)
        {
            var script = Path.Combine(TestEnvironment.RepositoryRoot, "stubs", "standin_server.py");
            _process = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" --port 0" + (version != null ? " --version " + version : ""))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            Url = _process.StandardOutput.ReadLine().Split(' ').Last();
            Environment.SetEnvironmentVariable(WebImplementation.ServiceUrlVariable, Url);
        }

        public string Url { get; private set; }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(WebImplementation.ServiceUrlVariable, null);
            _process.Kill();
            _process.Dispose();
        }
    }

    /// <summary>
    /// Sends the program's plain-HTTP requests through a proxy, as http_proxy does for the
    /// program.
    /// </summary>
    public sealed class ProxyScope : IDisposable
    {
        private readonly System.Net.IWebProxy _previous = System.Net.WebRequest.DefaultWebProxy;

        public ProxyScope(string proxyUrl)
        {
            System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy(proxyUrl);
        }

        public void Dispose()
        {
            System.Net.WebRequest.DefaultWebProxy = _previous;
        }
    }

    /// <summary>
    /// Counts the sign-ins it is asked for, and answers each through the browser stand-in, or
    /// as a window the user closed.
    /// </summary>
    public class CountingBrowser : IWebBrowserAuthenticator
    {
        private readonly bool _closedByUser;

        public CountingBrowser(bool closedByUser = false)
        {
            _closedByUser = closedByUser;
        }

        public int Calls { get; private set; }

        public string Authorize(string url, IWebBrowserAuthenticatorResponseCatcher responseCatcher, System.Drawing.Size initialBrowserWindowSize)
        {
            Calls++;
            return _closedByUser ? null : new BrowserStandIn().Authorize(url, responseCatcher, initialBrowserWindowSize);
        }
    }
}

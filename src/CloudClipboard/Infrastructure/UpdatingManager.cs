/*
 * Compares the running assembly's version with the version text published by an update server,
 * keeping the last fetched text in memory. GetLatestVersion reuses that text only when caching is
 * allowed and a non-empty value is stored; CheckNewVersion always asks the server.
 */
using System;
using System.Net;
using System.Reflection;

namespace CloudClipboard.Infrastructure
{
    public class UpdatingManager
    {
        public static readonly UpdatingManager Instance = new UpdatingManager();

        private const string ServiceUrlBase = @"http://privatix.example/";

        protected string WebGetString(string pathAndQuery, bool cachingEnabled = true)
        {
            try
            {
                string requestUrl = ServiceUrlBase + pathAndQuery;
                // Disabling caching appends a _t parameter holding the current tick count, so
                // Content/CloudClipboard/version.txt becomes version.txt?_t= plus the ticks and
                // each request URL differs.
                if (!cachingEnabled)
                {
                    requestUrl += pathAndQuery.Contains("?") ? "&" : "?";
                    requestUrl += "_t=" + DateTime.Now.Ticks.ToString();
                }

                using (WebClient client = new WebClient())
                {
                    return client.DownloadString(requestUrl);
                }
            }
            catch (WebException)
            {
                return null;
            }
        }

        /// <summary>
        /// Last downloaded version text; null or empty means nothing has been fetched yet or the
        /// last fetch failed.
        /// </summary>
        private string _version;

        /// <summary>
        /// 获取当前版本号。
        /// </summary>
        /// <returns>当前版本号。</returns>
        public string GetCurrentVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public string GetLatestVersion(bool cachingEnabled = true)
        {
            if (!string.IsNullOrEmpty(_version))
            {
                if (cachingEnabled)
                    return _version;
            }
            // The fetch always bypasses caching, and a failed request stores null.
            _version = WebGetString("Content/CloudClipboard/version.txt", false);
            return _version;
        }

        /// <summary>
        /// 检查新版本。
        /// </summary>
        /// <returns>如果有新版本，返回true；否则返回false。</returns>
        public bool CheckNewVersion()
        {
            string localVersion = GetCurrentVersion();
            string latestVersion = GetLatestVersion(false);

            Version latest;
            Version local;
            // If both strings parse as Version the comparison is numeric, so 1.10.0 beats 1.9.0;
            // otherwise it falls back to string comparison, where a null latestVersion sorts first
            // and gives false. Trim drops surrounding whitespace such as a trailing newline in the
            // downloaded file.
            return Version.TryParse(latestVersion?.Trim(), out latest) && Version.TryParse(localVersion, out local)
                ? latest > local
                : string.Compare(latestVersion, localVersion) > 0;
        }
    }
}

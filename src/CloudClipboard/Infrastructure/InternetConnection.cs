/*
 * Reports whether the internet is reachable by trying one HTTP download; any exception at all
 * counts as offline.
 */
using System;
using System.Net;

namespace CloudClipboard.Infrastructure
{
    public class InternetConnection
    {
        public static bool CheckAvailable()
        {
            try
            {
                using (var client = new WebClient())
                {
                    // A fresh GUID in the query makes every request URL unique, so a cached
                    // response cannot stand in for a live one.
                    client.DownloadString("http://google.com/?q=" + Uri.EscapeDataString(Guid.NewGuid().ToString()));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

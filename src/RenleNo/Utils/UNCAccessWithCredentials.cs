/*
 * Calls the Windows networking API in mpr.dll to connect a share with a user name and password.
 * The share is remembered only when the connection succeeds, so Dispose cancels that one
 * connection and no other.
 */
using System;
using System.Runtime.InteropServices;

namespace RenleNo.Utils
{
    /// <summary>
    /// Connects to a network share with credentials (Windows only), and disconnects on Dispose.
    /// </summary>
    public class UNCAccessWithCredentials : IDisposable
    {
        private string _uncPath;

        /// <summary>
        /// Sequential layout with Unicode strings keeps the fields in the order of the native
        /// NETRESOURCE record. LocalName stays null, so no drive letter is mapped.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NetResource
        {
            public int Scope;
            public int Type = 1; // RESOURCETYPE_DISK
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string username, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        public bool NetUseWithCredentials(string uncPath, string user, string domain, string password)
        {
            try
            {
                var userName = string.IsNullOrEmpty(domain) ? user : domain + "\\" + user;
                // Only a return of 0 counts as connected; any error code gives false and clears
                // the remembered share.
                var connected = WNetAddConnection2(new NetResource { RemoteName = uncPath }, password, userName, 0) == 0;
                _uncPath = connected ? uncPath : null;
                return connected;
            }
            catch (DllNotFoundException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (_uncPath != null)
            {
                // force true cancels the connection even while files on the share are still open.
                WNetCancelConnection2(_uncPath, 0, true);
                _uncPath = null;
            }
        }
    }
}

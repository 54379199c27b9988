/*
 * Holds a cloud account's used and total quota in bytes and formats the free space for display,
 * using the extension method that scales a byte count to the largest binary unit it strictly
 * exceeds.
 */
using System;

namespace RenleNo.BLTypes
{
    public class CloudSpaceInfo
    {
        public CloudSpaceInfo(long quotaBytesUsed, long quotaBytesTotal)
        {
            QuotaBytesUsed = quotaBytesUsed;
            QuotaBytesTotal = quotaBytesTotal;
        }
        public long QuotaBytesUsed { get; protected set; }
        public long QuotaBytesTotal { get; protected set; }

        /// <summary>
        /// Declared with new, this hides object.ToString rather than overriding it, so a call
        /// through an object or base reference returns the default type name, not this text.
        /// </summary>
        public new string ToString()
        {
            return String.Format("{0} free of {1}",
                (QuotaBytesTotal - QuotaBytesUsed).ToSpaceDisplayString(), QuotaBytesTotal.ToSpaceDisplayString());
        }
    }

    static public class CloudSpaceInfoExtensions
    {
        static public string ToSpaceDisplayString(this long bytes)
        {
            // Each check uses >, so exactly 1024 prints as "1024" with no unit, while 1536 gives
            // "1.5 KB".
            if (bytes > 1024L * 1024L * 1024L * 1024L)
            {
                var tb = (double)bytes / (1024 * 1024 * 1024L * 1024L);
                return tb.ToString("0.##") + " TB";
            }
            if (bytes > 1024L * 1024L * 1024L)
            {
                var gb = (double)bytes / (1024 * 1024 * 1024L);
                return gb.ToString("0.##") + " GB";
            }
            if (bytes > 1024L * 1024)
            {
                var mb = (double)bytes / (1024 * 1024);
                return mb.ToString("0.##") + " MB";
            }
            if (bytes > 1024)
            {
                var kb = (double)bytes / 1024;
                return kb.ToString("0.##") + " KB";
            }
            return bytes.ToString("0.##");
        }
    }
}

/*
 * Settings saved as XML: the chosen cloud and an optional autostart flag.
 */
using RenleNo.Library;
using RenleNo.BLTypes;

namespace CloudClipboard
{
    public class Config
    {
        public CloudType CloudType { get; set; }
        public bool? AutoStartWindows { get; set; }
    }
}

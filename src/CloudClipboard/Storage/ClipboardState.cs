/*
 * Holds one clipboard snapshot: a hash, its data format and the data.
 */
using CloudClipboard;

namespace CloudClipboard.Storage
{
    public class ClipboardState
    {
        public string Hash { get; set; }
        public ClipboardDataFormat Format { get; set; }
        public object Data { get; set; }
    }
}

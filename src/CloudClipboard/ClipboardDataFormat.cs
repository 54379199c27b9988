namespace CloudClipboard
{
    /// <summary>
    /// The clipboard formats the program copies between computers.
    /// </summary>
    public enum ClipboardDataFormat
    {
        Text
    }
}

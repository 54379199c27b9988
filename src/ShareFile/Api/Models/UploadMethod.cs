/*
 * COM-visible upload strategies (standard, streamed or threaded), numbered implicitly from zero.
 */
namespace ShareFile.Api.Models
{
    #region using

    using System.Runtime.InteropServices;

    #endregion

    /// <remarks/>
    [ComVisible(true)]
    public enum UploadMethod
    {
        Standard,
        Streamed,
        Threaded
    }
}

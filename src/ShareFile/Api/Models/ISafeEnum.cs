/*
 * COM-visible wrapper whose Object can only be set and whose string Value is read-write.
 */
namespace ShareFile.Api.Models
{
    using System.Runtime.InteropServices;

    /// <remarks/>
    [ComVisible(true)]
    public interface ISafeEnum
    {
        object Object { set; }
        string Value { get; set; }
    }
}

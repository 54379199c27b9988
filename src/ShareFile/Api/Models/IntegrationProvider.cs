/*
 * COM-visible list of integration providers, with RightSignature as its only member.
 */
namespace ShareFile.Api.Models
{
    using System.Runtime.InteropServices;

    /// <remarks />
    [ComVisible(true)]
    public enum IntegrationProvider
    {
        RightSignature
    }
}

/*
 * COM-visible states of an e-signature document, from being sent to the provider through signing
 * to completion.
 */
namespace ShareFile.Api.Models
{
    #region using

    using System.Runtime.InteropServices;

    #endregion
    [ComVisible(true)]
    public enum ESignatureDocumentStatus
    {
        /// <remarks/>
        SentToProvider,

        /// <remarks/>
        SentForSignature,

        /// <remarks/>
        Signed,

        /// <remarks/>
        Complete,
    }
}

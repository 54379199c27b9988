/*
 * A typed client-side collection of LobSystemInstance objects. It adds nothing beyond a
 * constructor that forwards to ClientObjectCollection<LobSystemInstance>.
 */
using Microsoft.SharePoint.Client; 
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Microsoft.BusinessData.MetadataModel.Collections
{
    /// <summary>
    /// These attributes tie the class to its server-side type and expose it to COM.
    /// </summary>
    [ScriptType("SP.BusinessData.Collections.LobSystemInstanceCollection", ServerTypeId = "{3688d19c-d248-48cd-a46e-5f6719073953}")]
    [ComVisible(true)]
    public sealed class LobSystemInstanceCollection : ClientObjectCollection<LobSystemInstance>
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public LobSystemInstanceCollection(
            ClientRuntimeContext context,
            ObjectPath objectPath) 
            : base(context, objectPath)
        {
        }
    }
}

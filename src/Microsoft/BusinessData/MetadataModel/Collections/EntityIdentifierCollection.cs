/*
 * A typed client-side collection of EntityIdentifier objects. Its only code is a constructor that
 * forwards to ClientObjectCollection<EntityIdentifier>.
 */
using Microsoft.SharePoint.Client; 
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Microsoft.BusinessData.MetadataModel.Collections
{
    /// <summary>
    /// The script type name and ServerTypeId bind this class to its server-side counterpart, so the
    /// client runtime can match returned data to it.
    /// </summary>
    [ScriptType("SP.BusinessData.Collections.EntityIdentifierCollection", ServerTypeId = "{0bf0d5b7-df64-4520-a1e1-76bc7517ee24}")]
    [ComVisible(true)]
    public sealed class EntityIdentifierCollection : ClientObjectCollection<EntityIdentifier>
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EntityIdentifierCollection(
            ClientRuntimeContext context,
            ObjectPath objectPath) 
            : base(context, objectPath)
        {
        }
    }
}

/*
 * A typed client-side collection of EntityField objects for the SharePoint client object model. It
 * declares no members of its own and takes all its behavior from
 * ClientObjectCollection<EntityField>.
 */
using Microsoft.SharePoint.Client; 
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Microsoft.BusinessData.MetadataModel.Collections
{
    [ScriptType("SP.BusinessData.Collections.EntityFieldCollection", ServerTypeId = "{53746712-30f8-4626-8bc5-b1a421452652}")]
    [ComVisible(true)]
    public sealed class EntityFieldCollection : ClientObjectCollection<EntityField>
    {
        /// <summary>
        /// This constructor is hidden from editor completion. It only passes the runtime context
        /// and the object path, which identifies the server-side object, to the base class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EntityFieldCollection(
            ClientRuntimeContext context,
            ObjectPath objectPath) 
            : base(context, objectPath)
        {
        }
    }
}

/*
 * A typed client-side collection of EntityInstance objects, which come from the
 * Microsoft.BusinessData.Runtime namespace imported here. All of its behavior comes from
 * ClientObjectCollection<EntityInstance>.
 */
using Microsoft.SharePoint.Client; 
using Microsoft.BusinessData.Runtime;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Microsoft.BusinessData.MetadataModel.Collections
{
    [ScriptType("SP.BusinessData.Collections.EntityInstanceCollection", ServerTypeId = "{973b9891-3bef-4117-9e6f-90bdd6746d03}")]
    [ComVisible(true)]
    public sealed class EntityInstanceCollection : ClientObjectCollection<EntityInstance>
    {
        /// <summary>
        /// The constructor has no body. The context and the object path go straight to the base
        /// class, which keeps them for later loads.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EntityInstanceCollection(
            ClientRuntimeContext context,
            ObjectPath objectPath)
            : base(context, objectPath)
        {
        }
    }
}

/*
 * A typed client-side collection of TypeDescriptor objects. Its only constructor forwards to
 * ClientObjectCollection<TypeDescriptor>.
 */
using Microsoft.SharePoint.Client; 
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Microsoft.BusinessData.MetadataModel.Collections
{
    [ScriptType("SP.BusinessData.Collections.TypeDescriptorCollection", ServerTypeId = "{e33cca95-e780-4a9e-8704-fee069a29e02}")]
    [ComVisible(true)]
    public sealed class TypeDescriptorCollection : ClientObjectCollection<TypeDescriptor>
    {
        /// <summary>
        /// This constructor is hidden from editor completion. It forwards the context and the
        /// object path to the base class unchanged.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TypeDescriptorCollection(
            ClientRuntimeContext context,
            ObjectPath objectPath) 
            : base(context, objectPath)
        {
        }
    }
}

/*
 * Typed client collection of ListItem objects, bound to a runtime context and an object path. It
 * adds nothing over its generic base.
 */
using System.Collections.Generic;


using System.ComponentModel;

using System.Security.Permissions;








namespace Microsoft.SharePoint.Client {
    /// <summary>

    /// Represents a collection of List Item resources.

    /// </summary>

    [System.Runtime.InteropServices.ComVisible(true)]

    [ScriptType("SP.ListItemEntityCollection", ServerTypeId="{ff83e272-f05f-4215-93e2-2c6df20ec8c7}")]

    public class ListItemEntityCollection : ClientObjectCollection<ListItem> {

        #region Constructor

        

        /// <summary>
        /// Both arguments pass straight to the base constructor.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ListItemEntityCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath)
        {
        }



        #endregion

        

    }

}

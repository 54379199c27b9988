/*
 * Collection of ListTemplate objects whose GetByName returns a template proxy built on demand. It
 * caches one proxy per name in the collection's object data, so repeated lookups for the same name
 * share one instance.
 */
using System;

using System.Collections.Generic;


using System.ComponentModel;

using System.Security.Permissions;

using System.Linq;


using System.IO;





namespace Microsoft.SharePoint.Client {
    /// <summary>

    /// Represents a collection of all available ListTemplate resources.

    /// </summary>

    [System.Runtime.InteropServices.ComVisible(true)]

    [ScriptType("SP.ListTemplateCollection", ServerTypeId="{23748d10-16a1-4946-a38b-98fdec0e0ec8}")]

    public class ListTemplateCollection : ClientObjectCollection<ListTemplate> {

        #region Constructor

        

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ListTemplateCollection(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath)
        {
        }



        #endregion

        

        /// <summary>

        /// Gets the list definition of the specified internal name from a list template collection.

        /// </summary>

        /// <param name="name">The internal name of the list definition.</param>

        [Remote]

        public  ListTemplate GetByName(String name)

        {

            ClientRuntimeContext context = this.Context;

            Dictionary<string, ListTemplate> objects;

            object tmp;

            // The per-name cache is stored in MethodReturnObjects under the key "GetByName" and is
            // created on the first call, so later calls reuse it.
            if (this.ObjectData.MethodReturnObjects.TryGetValue("GetByName", out tmp))

            {

                objects = (Dictionary<string, ListTemplate>)tmp;

            }

            else

            {

                objects = new Dictionary<string, ListTemplate>();

                this.ObjectData.MethodReturnObjects["GetByName"] = objects;

            }

            ListTemplate obj = null;

            // A cached entry short-circuits the lookup, so calling GetByName("x") twice returns
            // the same object.
            if (objects.TryGetValue(name, out obj))

            {

                return obj;

            }

            // The new template's path is a GetByName call on this collection's path, with the name
            // as its only argument.
            obj = new ListTemplate(context, new ObjectPathMethod(context, this.Path, "GetByName", new object[] {name}));

            objects[name] = obj;

            return obj;

        }

            





    }

}

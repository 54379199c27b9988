/*
 * Client-side proxy for mount point information. Its two string values, Name and RedirectUrl, are
 * written into the object's property bag while a JSON response is parsed, and the getters read
 * them back from there.
 */
using System.ComponentModel;

using System.Security.Permissions;








namespace Microsoft.SharePoint.Client {
    /// <summary>

    /// Information about a mount point web.

    /// </summary>

    [System.Runtime.InteropServices.ComVisible(true)]

    [ScriptType("SP.MountPointInfo", ServerTypeId="{30bc42fc-5aeb-4221-9bf1-6181619b9aa0}")]

    public sealed class MountPointInfo : ClientObject {

        /// <summary>

        /// Gets the Mount Point name.

        /// </summary>

        [Remote]

        public  string Name {

              get {

              // The check runs before the bag is read. The value exists only after
              // InitOnePropertyFromJson has stored it under this same key.
              CheckUninitializedProperty("Name");

              return (string)(ObjectData.Properties["Name"]);

              }

        }



        /// <summary>

        /// Gets the Mount Point redirect URL.

        /// </summary>

        [Remote]

        public  string RedirectUrl {

              get {

              CheckUninitializedProperty("RedirectUrl");

              return (string)(ObjectData.Properties["RedirectUrl"]);

              }

        }



        #region Constructor

        

        [EditorBrowsable(EditorBrowsableState.Never)]
        public MountPointInfo(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath)
        {
        }



        #endregion

        

        #region ClientObject Overrides



        protected override bool InitOnePropertyFromJson(string peekedName, JsonReader reader)

        {

            // The base class gets first claim on each JSON name. If it consumes the property, this
            // override returns at once without reading.
            bool bLoadProperty = base.InitOnePropertyFromJson(peekedName, reader);

            if(bLoadProperty)

            {

                return bLoadProperty;

            }

            switch(peekedName)

            {

                case "Name":

                {

                    bLoadProperty=true;

                    // The name token is consumed before the value is read. The keys written here
                    // must match the getters' keys exactly.
                    reader.ReadName();

                    ObjectData.Properties["Name"]=reader.ReadString();

                    break;

                }

                case "RedirectUrl":

                {

                    bLoadProperty=true;

                    reader.ReadName();

                    ObjectData.Properties["RedirectUrl"]=reader.ReadString();

                    break;

                }

            }

            // False means neither the base nor this switch recognized peekedName, and this method
            // did not advance the reader.
            return bLoadProperty;

        }

        #endregion



    }

}

using System.ComponentModel;

using System.Security.Permissions;








namespace Microsoft.SharePoint.Client {
    /// <summary>

    /// Information about a folder that is mounted on a different list in the same site and can also be displayed as if it were an item in this list.

    /// </summary>

    [System.Runtime.InteropServices.ComVisible(true)]

    [ScriptType("SP.MountedFolderInfo", ServerTypeId="{5f2bbb09-0544-46d4-b398-33bd3962d5bf}")]

    public sealed class MountedFolderInfo : ClientObject {

        /// <summary>

        /// Gets the site relative URL of the target folder.

        /// </summary>

        [Remote]

        public  string FolderUrl {

              get {

              // Every getter checks that the property was loaded before reading it. The cast that
              // follows relies on InitOnePropertyFromJson having stored a value of exactly that
              // type.
              CheckUninitializedProperty("FolderUrl");

              return (string)(ObjectData.Properties["FolderUrl"]);

              }

        }



        /// <summary>

        /// Gets a value that specifies whether the current user has the permissions to edit on the target folder.

        /// </summary>

        [Remote]

        public  bool HasEditPermission {

              get {

              CheckUninitializedProperty("HasEditPermission");

              return (bool)(ObjectData.Properties["HasEditPermission"]);

              }

        }



        /// <summary>

        /// Gets the ID of the list item that can be used to navigate to the folder using the display form.

        /// </summary>

        [Remote]

        public  int ItemId {

              get {

              CheckUninitializedProperty("ItemId");

              // Unboxing to int works only because ReadInt32 stored an Int32 under "ItemId".
              return (int)(ObjectData.Properties["ItemId"]);

              }

        }



        /// <summary>

        /// Gets the list added by this MountPoint instance's list template type.

        /// </summary>

        [Remote]

        public  ListTemplateType ListTemplateType {

              get {

              CheckUninitializedProperty("ListTemplateType");

              // Unboxing to the enum works because ReadEnum<ListTemplateType> stored that exact
              // enum type.
              return (ListTemplateType)(ObjectData.Properties["ListTemplateType"]);

              }

        }



        /// <summary>

        /// Gets the path to the default view page for the list.

        /// </summary>

        [Remote]

        public  string ListViewUrl {

              get {

              CheckUninitializedProperty("ListViewUrl");

              return (string)(ObjectData.Properties["ListViewUrl"]);

              }

        }



        /// <summary>

        /// Gets the site relative URL of the web that contains the mount point.

        /// </summary>

        [Remote]

        public  string WebUrl {

              get {

              CheckUninitializedProperty("WebUrl");

              return (string)(ObjectData.Properties["WebUrl"]);

              }

        }



        #region Constructor

        

        /// <summary>
        /// Built from a context and an object path; MountPoint.GetMountedFolderInfo creates it with
        /// a static method path.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MountedFolderInfo(ClientRuntimeContext context, ObjectPath objectPath) : base(context, objectPath)
        {
        }



        #endregion

        

        #region ClientObject Overrides



        /// <summary>
        /// The base class reads first. The keys stored here must match the keys the getters read
        /// exactly; a different spelling would leave the getter's key unset.
        /// </summary>
        protected override bool InitOnePropertyFromJson(string peekedName, JsonReader reader)

        {

            bool bLoadProperty = base.InitOnePropertyFromJson(peekedName, reader);

            if(bLoadProperty)

            {

                return bLoadProperty;

            }

            switch(peekedName)

            {

                case "FolderUrl":

                {

                    bLoadProperty=true;

                    reader.ReadName();

                    ObjectData.Properties["FolderUrl"]=reader.ReadString();

                    break;

                }

                case "HasEditPermission":

                {

                    bLoadProperty=true;

                    reader.ReadName();

                    // The value is stored boxed as bool, which is the type the HasEditPermission
                    // getter casts to.
                    ObjectData.Properties["HasEditPermission"]=reader.ReadBoolean();

                    break;

                }

                case "ItemId":

                {

                    bLoadProperty=true;

                    reader.ReadName();

                    ObjectData.Properties["ItemId"]=reader.ReadInt32();

                    break;

                }

                case "ListTemplateType":

                {

                    bLoadProperty=true;

                    reader.ReadName();

                    ObjectData.Properties["ListTemplateType"]=reader.ReadEnum<ListTemplateType>();

                    break;

                }

                case "ListViewUrl":

                {

                    bLoadProperty=true;

                    reader.ReadName();

                    ObjectData.Properties["ListViewUrl"]=reader.ReadString();

                    break;

                }

                case "WebUrl":

                {

                    bLoadProperty=true;

                    reader.ReadName();

                    ObjectData.Properties["WebUrl"]=reader.ReadString();

                    break;

                }

            }

            return bLoadProperty;

        }

        #endregion



    }

}

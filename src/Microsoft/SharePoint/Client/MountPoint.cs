using System;

using System.Collections.Generic;

using System.Collections;


using System.Security.Permissions;








namespace Microsoft.SharePoint.Client {
    /// <summary>

    /// Defines methods to create a mount point.

    /// </summary>

    [System.Runtime.InteropServices.ComVisible(true)]

    [ScriptType("SP.MountPoint", ServerTypeId="{0489cfad-ccd4-422d-9014-be0f150e4389}")]

    public static class MountPoint {

        /// <summary>

        /// Creates a mount point for the folder in the current context.

        /// </summary>

        /// <param name="folder">The folder for which the mount point is to be created.</param>

        /// <param name="name">The name to be used for the mount point.</param>

        /// <param name="targetSiteId">The ID of the site where the backend store is located.</param>

        /// <param name="targetWebId">The ID of the web where the backend store is located.</param>

        /// <param name="targetUniqueId">The ID of the list where the backing store is located.</param>

        [Remote]

        public static void CreateMountPoint(ClientRuntimeContext context, Folder folder, string name, System.Guid targetSiteId, System.Guid targetWebId, System.Guid targetUniqueId) {

            // Only context is checked. The folder, name and ids are passed on unchanged.
            if (context == null) {

                throw new System.ArgumentNullException("context");

            }

            // The call is only queued on the context. The argument order must match the server
            // method's parameter order: folder, name, site, web, list.
            ClientAction action = new ClientActionInvokeStaticMethod(context, "{0489cfad-ccd4-422d-9014-be0f150e4389}", "CreateMountPoint", new Object[]{folder, name, targetSiteId, targetWebId, targetUniqueId});

            context.AddQuery(action);

        }



        /// <summary>

        /// Returns information about the mounted folder at the specified location.

        /// </summary>

        /// <param name="targetSiteId">The ID of the site where the backend store is located.</param>

        /// <param name="targetWebId">The ID of the web where the backend store is located.</param>

        /// <param name="targetUniqueId">The ID of the list where the backing store is located.</param>

        [Remote]

        public static MountedFolderInfo GetMountedFolderInfo(ClientRuntimeContext context, System.Guid targetSiteId, System.Guid targetWebId, System.Guid targetUniqueId) {

            if (context == null) {

                throw new System.ArgumentNullException("context");

            }

            // Unlike the other two methods, nothing is queued here. The result holds only a static
            // method path with the three ids as arguments.
            MountedFolderInfo res = new MountedFolderInfo(context, new ObjectPathStaticMethod(context, "{0489cfad-ccd4-422d-9014-be0f150e4389}", "GetMountedFolderInfo", new Object[]{targetSiteId, targetWebId, targetUniqueId}));

            return res;

        }



        /// <summary>

        /// Gets a list of directory paths to folders in the specified list that are mounted as network drives.

        /// </summary>

        /// <param name="list">The list for which to find the list of mounted folders.</param>

        [Remote]

        public static IEnumerable<string> GetMountedFolderUrls(ClientRuntimeContext context, List list) {

            if (context == null) {

                throw new System.ArgumentNullException("context");

            }

            ClientAction action = new ClientActionInvokeStaticMethod(context, "{0489cfad-ccd4-422d-9014-be0f150e4389}", "GetMountedFolderUrls", new Object[]{list});

            context.AddQuery(action);

            // The returned list starts empty and is filled by the handler registered under the
            // action's id. The cast to IList<string> works because the object is a List<string>.
            IEnumerable<string> res = new List<string>();

            context.AddQueryIdAndResultObject(action.Id, new ClientListResultHandler<string>((IList<string>)res));

            return res;

        }



    }

}

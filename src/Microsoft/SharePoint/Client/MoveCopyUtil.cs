using System;




using System.Security.Permissions;








namespace Microsoft.SharePoint.Client {
    /// <summary>

    /// Defines class containing methods used to move or copy a file or folder.

    /// </summary>

    [System.Runtime.InteropServices.ComVisible(true)]

    [ScriptType("SP.MoveCopyUtil", ServerTypeId="{c668c5ca-bbdd-435f-8008-502f3180cf20}")]

    public static class MoveCopyUtil {

        /// <summary>

        /// Moves the file with the specified URL to a different URL.

        /// </summary>

        /// <param name="srcUrl">A string representing a full URL.</param>

        /// <param name="destUrl">A string representing the new file URL.</param>

        [Remote]

        public static void MoveFile(ClientRuntimeContext context, string srcUrl, string destUrl) {

            if (context == null) {

                throw new System.ArgumentNullException("context");

            }

            // Serves only as the out target for TryCreate; the parsed value is discarded.
            Uri uri;

            // The checks run only when ValidateOnClient is set. Otherwise any string, null
            // included, is queued as given.
            if (context.ValidateOnClient) {

                if (srcUrl == null) {

                    throw ClientUtility.CreateArgumentNullException("srcUrl");

                }

                if (srcUrl != null && !Uri.TryCreate(srcUrl, UriKind.Absolute, out uri)) {

                    throw ClientUtility.CreateArgumentException("srcUrl");

                }

                // srcUrl is checked fully before destUrl, so when both are bad the exception names
                // srcUrl.
                if (destUrl == null) {

                    throw ClientUtility.CreateArgumentNullException("destUrl");

                }

                if (destUrl != null && !Uri.TryCreate(destUrl, UriKind.Absolute, out uri)) {

                    throw ClientUtility.CreateArgumentException("destUrl");

                }

            }

            // The call is only queued on the context; no request is made here.
            ClientAction action = new ClientActionInvokeStaticMethod(context, "{c668c5ca-bbdd-435f-8008-502f3180cf20}", "MoveFile", new Object[]{srcUrl, destUrl});

            context.AddQuery(action);

        }



        /// <summary>

        /// Copies the file with the specified URL to a different URL.

        /// </summary>

        /// <param name="srcUrl">A string representing the full URL.</param>

        /// <param name="destUrl">A string representing the URL of the new copy of the file.</param>

        [Remote]

        public static void CopyFile(ClientRuntimeContext context, string srcUrl, string destUrl) {

            if (context == null) {

                throw new System.ArgumentNullException("context");

            }

            Uri uri;

            // These are the same checks, in the same order, as in MoveFile.
            if (context.ValidateOnClient) {

                if (srcUrl == null) {

                    throw ClientUtility.CreateArgumentNullException("srcUrl");

                }

                if (srcUrl != null && !Uri.TryCreate(srcUrl, UriKind.Absolute, out uri)) {

                    throw ClientUtility.CreateArgumentException("srcUrl");

                }

                if (destUrl == null) {

                    throw ClientUtility.CreateArgumentNullException("destUrl");

                }

                if (destUrl != null && !Uri.TryCreate(destUrl, UriKind.Absolute, out uri)) {

                    throw ClientUtility.CreateArgumentException("destUrl");

                }

            }

            // The call is only queued, with srcUrl first and destUrl second.
            ClientAction action = new ClientActionInvokeStaticMethod(context, "{c668c5ca-bbdd-435f-8008-502f3180cf20}", "CopyFile", new Object[]{srcUrl, destUrl});

            context.AddQuery(action);

        }



        /// <summary>

        /// Moves the folder with the specified URL to a different URL.

        /// </summary>

        /// <param name="srcUrl">A Url string, which MUST be a full URL of the folder to move.</param>

        /// <param name="destUrl">A Url string, which MUST be a full URL of the new location of the folder.</param>

        [Remote]

        public static void MoveFolder(ClientRuntimeContext context, string srcUrl, string destUrl) {

            if (context == null) {

                throw new System.ArgumentNullException("context");

            }

            Uri uri;

            // These are the same checks as for files; nothing here tells a folder URL from a file
            // URL.
            if (context.ValidateOnClient) {

                if (srcUrl == null) {

                    throw ClientUtility.CreateArgumentNullException("srcUrl");

                }

                if (srcUrl != null && !Uri.TryCreate(srcUrl, UriKind.Absolute, out uri)) {

                    throw ClientUtility.CreateArgumentException("srcUrl");

                }

                if (destUrl == null) {

                    throw ClientUtility.CreateArgumentNullException("destUrl");

                }

                if (destUrl != null && !Uri.TryCreate(destUrl, UriKind.Absolute, out uri)) {

                    throw ClientUtility.CreateArgumentException("destUrl");

                }

            }

            ClientAction action = new ClientActionInvokeStaticMethod(context, "{c668c5ca-bbdd-435f-8008-502f3180cf20}", "MoveFolder", new Object[]{srcUrl, destUrl});

            context.AddQuery(action);

        }



        /// <summary>

        /// Copies the folder with the specified URL to a different URL.

        /// </summary>

        /// <param name="srcUrl">A URL string, which MUST be a full URL of the folder to copy.</param>

        /// <param name="destUrl">A URL string, which MUST be a full URL of the copy.</param>

        [Remote]

        public static void CopyFolder(ClientRuntimeContext context, string srcUrl, string destUrl) {

            if (context == null) {

                throw new System.ArgumentNullException("context");

            }

            Uri uri;

            // These are the same checks as in MoveFolder; the rule that both URLs must be full
            // URLs is enforced only when ValidateOnClient is set.
            if (context.ValidateOnClient) {

                if (srcUrl == null) {

                    throw ClientUtility.CreateArgumentNullException("srcUrl");

                }

                if (srcUrl != null && !Uri.TryCreate(srcUrl, UriKind.Absolute, out uri)) {

                    throw ClientUtility.CreateArgumentException("srcUrl");

                }

                if (destUrl == null) {

                    throw ClientUtility.CreateArgumentNullException("destUrl");

                }

                if (destUrl != null && !Uri.TryCreate(destUrl, UriKind.Absolute, out uri)) {

                    throw ClientUtility.CreateArgumentException("destUrl");

                }

            }

            // The call is only queued on the context, with srcUrl first and destUrl second.
            ClientAction action = new ClientActionInvokeStaticMethod(context, "{c668c5ca-bbdd-435f-8008-502f3180cf20}", "CopyFolder", new Object[]{srcUrl, destUrl});

            context.AddQuery(action);

        }



    }

}

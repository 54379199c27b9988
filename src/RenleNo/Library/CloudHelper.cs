using System;
using System.Collections.Generic;
using System.Linq;
using RenleNo.Utils;

namespace RenleNo.Library
{
    /// <summary>
    /// Path filters shared by the clouds' listings.
    /// </summary>
    public class CloudHelper
    {
        /// <summary>
        /// The checks need nothing of the cloud whose listings they filter.
        /// </summary>
        public CloudHelper(Cloud cloud)
        {
        }

        public bool CheckDirectoryIsSubpathAtLeastOnePathIfPathsNotNull(CloudDirectoryEntry directory, IEnumerable<string> paths)
        {
            return paths == null || CheckPathIsSubpathAtLeastOnePathIfPathsNotNull(directory.GetFullName(), paths);
        }

        /// <summary>
        /// True when there are no paths, or when path is one of them or lies under one.
        /// </summary>
        public static bool CheckPathIsSubpathAtLeastOnePathIfPathsNotNull(string path, IEnumerable<string> paths)
        {
            if (paths == null)
            {
                return true;
            }

            var fullPath = path.IncludeLeadingSlash().IncludeTrailingSlash();
            return paths.Any(p => fullPath.StartsWith(p.IncludeLeadingSlash().IncludeTrailingSlash(), StringComparison.OrdinalIgnoreCase));
        }
    }
}

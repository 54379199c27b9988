/*
 * Listing depth: top level only, recursive, or limited to the filter paths passed to
 * GetFileSystemEntries.
 */
namespace RenleNo.Library
{
    public enum CloudSearchOption
    {
        TopDirectoryOnly,
        AllDirectories,
        FilterOnlyPaths
    }
}

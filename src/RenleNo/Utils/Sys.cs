/*
 * Wraps file system and environment access behind one interface. It covers existence checks,
 * folder and file listings as FileEntryDetails, path helpers, loading and saving streams, file
 * sizes and contents, hidden attributes, timestamps, exclusion checks and deletions. GetTime
 * returns a DateTime through the same interface. GetApplicationMessageId takes an optional drive
 * root path.
 */
namespace RenleNo.Utils
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using RenleNo.Models;

    public interface Sys
    {
        bool Exists(string fileName);
        IEnumerable<FileEntryDetails> GetFolders(string path);
        IEnumerable<FileEntryDetails> GetFiles(string path);
        string GetRelativePath(string fromPath, string toPath);
        string GetFullPath(string fileName);
        string GetAppPath();
        Stream LoadFile(string fileName);
        long TryGetFileSize(string fileName);
        string LoadFileContents(string fileName);
        void SaveFile(string fileName, Stream stream);
        void MakeFileHidden(string fileName);
        bool IsFileReady(string fileName);
        DateTime GetLastWriteUtc(string fileName);
        DateTime GetTime();

        uint GetApplicationMessageId(string driveRootPath = null);

        bool ShouldExclude(string fileName);
        void EnsurePath(string path);
        string GetDriveDetails(string drive);
        void DeleteFile(string fileName);
    }
}

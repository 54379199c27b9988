/*
 * Implements the Sys members that touch the local disk directly through File and DirectoryInfo.
 * Each entry of a folder becomes a FileEntryDetails built from its full path, its attributes and
 * its UTC last write time. Every other member throws NotSupportedException at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RenleNo.Models;

namespace RenleNo.Utils
{
    /// <summary>
    /// Sys over the local file system. The members that no part of this program calls are not
    /// supported.
    /// </summary>
    public class SysImplementation : Sys
    {
        /// <summary>
        /// Only files count: a folder at this path gives false.
        /// </summary>
        public bool Exists(string fileName)
        {
            return File.Exists(fileName);
        }

        /// <summary>
        /// Lists only the direct subfolders. GetDirectories reads the whole list at once, so a
        /// missing folder throws here, while Select builds each FileEntryDetails only as the result
        /// is enumerated.
        /// </summary>
        public IEnumerable<FileEntryDetails> GetFolders(string path)
        {
            return new DirectoryInfo(path).GetDirectories().Select(d => new FileEntryDetails(d.FullName, d.Attributes, d.LastWriteTimeUtc));
        }

        /// <summary>
        /// Same as GetFolders, but for the files directly in the folder; subfolders are not
        /// searched.
        /// </summary>
        public IEnumerable<FileEntryDetails> GetFiles(string path)
        {
            return new DirectoryInfo(path).GetFiles().Select(f => new FileEntryDetails(f.FullName, f.Attributes, f.LastWriteTimeUtc));
        }

        public void MakeFileHidden(string fileName)
        {
            // Hidden is added to the attributes the file already has, so flags such as ReadOnly
            // stay set.
            File.SetAttributes(fileName, File.GetAttributes(fileName) | FileAttributes.Hidden);
        }

        /// <summary>
        /// A file that is not there counts as deleted.
        /// </summary>
        public void DeleteFile(string fileName)
        {
            File.Delete(fileName);
        }

        public string GetRelativePath(string fromPath, string toPath) { throw new NotSupportedException(); }
        public string GetFullPath(string fileName) { throw new NotSupportedException(); }
        public string GetAppPath() { throw new NotSupportedException(); }
        public Stream LoadFile(string fileName) { throw new NotSupportedException(); }
        public long TryGetFileSize(string fileName) { throw new NotSupportedException(); }
        public string LoadFileContents(string fileName) { throw new NotSupportedException(); }
        public void SaveFile(string fileName, Stream stream) { throw new NotSupportedException(); }
        public bool IsFileReady(string fileName) { throw new NotSupportedException(); }
        public DateTime GetLastWriteUtc(string fileName) { throw new NotSupportedException(); }
        public DateTime GetTime() { throw new NotSupportedException(); }
        public uint GetApplicationMessageId(string driveRootPath = null) { throw new NotSupportedException(); }
        public bool ShouldExclude(string fileName) { throw new NotSupportedException(); }
        public void EnsurePath(string path) { throw new NotSupportedException(); }
        public string GetDriveDetails(string drive) { throw new NotSupportedException(); }
    }
}

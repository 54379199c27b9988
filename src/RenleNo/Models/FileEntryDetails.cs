/*
 * Holds one file-system entry: its full name, attribute flags and an optional UTC last-write time.
 * All three are fixed at construction, since the setters are private.
 */
using System;
using System.IO;

namespace RenleNo.Models
{
    public class FileEntryDetails
    {
        public FileEntryDetails(string fullName, FileAttributes attributes, DateTime? lastWriteTimeUtc)
        {
            FullName = fullName;
            Attributes = attributes;
            LastWriteTimeUtc = lastWriteTimeUtc;
        }

        public string FullName { get; private set; }
        public FileAttributes Attributes { get; private set; }
        public DateTime? LastWriteTimeUtc { get; private set; }
    }
}

using System;
using RenleNo.Utils;

namespace RenleNo.Library
{
    /// <summary>
    /// Represents a file in a cloud system.
    /// </summary>
    public class CloudFile : CloudFileSystemEntry
    {
        #region Private Fields

        /// <summary>
        /// Removed only by GetFullName; GetFullNameCloudRooted keeps this segment in the path.
        /// </summary>
        private const string ROOT = "/CloudClipboard";
        private string _exactFullPath;
        private string _exactFullPathCloudRooted; 

        #endregion

        #region CloudFile Members

        /// <summary>
        /// Gets the cloud ID of the file.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the size of the file, in bytes.
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// Gets the date the file was last modified.
        /// </summary>
        public DateTime? Modified { get; set; }

        /// <summary>
        /// Gets the parent directory.
        /// </summary>
        public CloudDirectoryEntry Parent { get; set; }

        /// <summary>
        /// Gets the ID of the parent directory.
        /// </summary>
        public string ParentId { get; set; }

        /// <summary>
        /// Leaves Id, Name, Parent and ParentId unset, so subclasses using it must fill them in
        /// themselves.
        /// </summary>
        protected CloudFile()
        {
        }

        public override string ToString()
        {
            // Uses the ROOT-stripped path, or the exact path when one has been set.
            return this.GetFullName();
        }
        /// <summary>
        /// Initializes a new instance of the CloudFile class.
        /// </summary>
        /// <param name="id">Cloud ID of file.</param>
        /// <param name="name">Name of file.</param>
        /// <param name="size">Size, in bytes, of file.</param>
        /// <param name="modified">Date the file was last modified.</param>
        /// <param name="parent">Parent directory.</param>
        public CloudFile(string id, string name, long size, DateTime? modified, CloudDirectoryEntry parent)
        {
            this.Id = id;
            this.Name = name;
            this.Size = size;
            this.Modified = modified;
            this.Parent = parent;

            // ParentId is copied from the parent only here; with a null parent it stays null until
            // set.
            if (parent != null) this.ParentId = parent.Id;
        }

        public string ExactFullPathCloudRooted
        {
            get
            {
                return _exactFullPathCloudRooted;
            }
            set
            {
                _exactFullPathCloudRooted = value;
            }
        }

        public string ExactFullPath
        {
            get
            {
                return _exactFullPath;
            }
            set
            {
                _exactFullPath = value;
            }
        }

        /// <summary>
        /// Gets the full name, including pathname, of the file.
        /// </summary>
        /// <returns></returns>
        public virtual string GetFullNameCloudRooted()
        {
            // A non-empty exact path always wins over the path built from the parent chain.
            if (!string.IsNullOrEmpty(_exactFullPathCloudRooted))
                return _exactFullPathCloudRooted;

            var parentPath = this.Parent == null ? "" : this.Parent.GetFullNameCloudRooted();
            var result = parentPath.IncludeTrailingSlash() + this.Name;
            result = result.IncludeLeadingSlash();
            return result;
        }
        /// <summary>
        /// Gets the full name, including pathname, of the file.
        /// </summary>
        /// <returns></returns>
        public virtual string GetFullName()
        {
            if (!string.IsNullOrEmpty(_exactFullPath))
                return _exactFullPath;

            var parentPath = this.Parent == null ? "" : this.Parent.GetFullName();
            // No separator is inserted here, so the parent's full name is joined directly to Name.
            var result = parentPath + this.Name;
            // Replace removes every occurrence, not just a leading one, and is case-sensitive:
            // "/CloudClipboard/notes.txt" becomes "/notes.txt".
            result = result.Replace(ROOT, "");
            result = result.IncludeLeadingSlash();
            return result;
        }

        #endregion
    }
}

/*
 * Wraps a FileStream and hands every read, write, seek, flush and length call straight to it. The
 * parameterless constructor uses Path.GetTempFileName, which creates an empty file, and then
 * reopens it with File.Create. Dispose closes the stream and then deletes its file by name.
 */
using System.IO;

namespace RenleNo.Utils.IO
{
    /// <summary>
    /// A seekable stream over a temporary file, which is deleted when the stream is disposed.
    /// </summary>
    public class TempFileStreamWrapper : Stream
    {
        private readonly FileStream _fileStream;

        public TempFileStreamWrapper() : this(File.Create(Path.GetTempFileName()))
        {
        }

        /// <summary>
        /// From here on the wrapper owns the stream: disposing the wrapper disposes the stream and
        /// deletes its file, even when that file was not a temporary one.
        /// </summary>
        public TempFileStreamWrapper(FileStream fileStream)
        {
            _fileStream = fileStream;
        }

        public override bool CanRead { get { return _fileStream.CanRead; } }
        public override bool CanSeek { get { return _fileStream.CanSeek; } }
        public override bool CanWrite { get { return _fileStream.CanWrite; } }
        public override long Length { get { return _fileStream.Length; } }

        public override long Position
        {
            get { return _fileStream.Position; }
            set { _fileStream.Position = value; }
        }

        public override void Flush() { _fileStream.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { return _fileStream.Read(buffer, offset, count); }
        public override long Seek(long offset, SeekOrigin origin) { return _fileStream.Seek(offset, origin); }
        public override void SetLength(long value) { _fileStream.SetLength(value); }
        public override void Write(byte[] buffer, int offset, int count) { _fileStream.Write(buffer, offset, count); }

        protected override void Dispose(bool disposing)
        {
            // A finalizer call (disposing false) neither closes nor deletes the file; only an
            // explicit Dispose does.
            if (disposing)
            {
                // The handle is closed first, so the file is no longer held open when File.Delete
                // runs.
                _fileStream.Dispose();
                File.Delete(_fileStream.Name);
            }
            base.Dispose(disposing);
        }
    }
}

namespace RenleNo.Utils.Web
{
    /// <summary>
    /// A file part of a multipart form.
    /// </summary>
    public class FileParameter
    {
        public FileParameter(byte[] file, string fileName)
        {
            File = file;
            FileName = fileName;
        }

        public byte[] File { get; private set; }
        public string FileName { get; private set; }
    }
}

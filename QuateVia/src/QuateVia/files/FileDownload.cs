/*
 * Pairs a file's download entry with the local path it is saved to.
 */
namespace QuateVia.files
{
    public class FileDownload
    {
        public FileListEntry downloadInfo;
        public string destinationFilePath;
    }
}

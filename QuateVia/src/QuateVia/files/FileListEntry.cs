namespace QuateVia.files
{
    /// <summary>
    /// A file to download: its URL, its size in bytes and its MD5 checksum (hex); size 0 and
    /// checksum null when they are not known.
    /// </summary>
    public class FileListEntry
    {
        public string url;
        public long size;
        public string checksum;

        public FileListEntry(string url, long size, string checksum)
        {
            this.url = url;
            this.size = size;
            this.checksum = checksum;
        }
    }
}

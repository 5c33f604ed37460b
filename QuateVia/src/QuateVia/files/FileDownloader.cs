/*
 * Streams a URL into a local file and hashes each chunk as it is written, so the file is never
 * read back. It then checks the byte count and the MD5 sum against the entry, and skips each check
 * the entry leaves unknown. A thread abort during the download comes out as
 * OperationCanceledException.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading;

namespace QuateVia.files
{
    /// <summary>
    /// totalBytes is the entry's size, which can be 0 when the size is unknown.
    /// </summary>
    public delegate void DownloadProgressListener(long downloadedBytes, long totalBytes);

    /// <summary>
    /// Downloads a file to its destination, telling the listener the progress, and checks the size
    /// and MD5 checksum that its entry gives; throws when the download fails or they differ.
    /// </summary>
    public class FileDownloader
    {
        public FileInfo DownloadFile(DownloadProgressListener listener, FileDownload download)
        {
            try
            {
                return Download(listener, download);
            }
            catch (ThreadAbortException)
            {
                // A cancel aborts the downloading thread (PCUpdateDownloader.Cancel): it ends as a cancelled download.
                Thread.ResetAbort();
                throw new OperationCanceledException();
            }
        }

        private FileInfo Download(DownloadProgressListener listener, FileDownload download)
        {
            FileListEntry entry = download.downloadInfo;
            // The destination's folder is created first, so that File.Create can open the file.
            Directory.CreateDirectory(Path.GetDirectoryName(download.destinationFilePath));
            long size = 0;
            string checksum;
            using (WebResponse response = WebRequest.Create(entry.url).GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = File.Create(download.destinationFilePath))
            using (MD5 md5 = MD5.Create())
            {
                byte[] buffer = new byte[16384];
                int read;
                // Read returns 0 only at the end of the stream, so any chunk size is handled.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    md5.TransformBlock(buffer, 0, read, null, 0);
                    size += read;
                    if (listener != null)
                    {
                        // The listener gets the running total after each chunk. For example, a
                        // 40000-byte file gives calls of 16384, 32768 and 40000.
                        listener(size, entry.size);
                    }
                }
                // A final block of zero bytes finishes the hash after all chunks were fed with
                // TransformBlock.
                md5.TransformFinalBlock(buffer, 0, 0);
                // This gives uppercase hex without dashes: bytes 0A 1B become "0A1B". The
                // comparison below ignores case, so lowercase entries match too.
                checksum = BitConverter.ToString(md5.Hash).Replace("-", "");
            }
            // An entry size of 0 means the size is unknown, so the check is skipped.
            if (entry.size > 0 && size != entry.size)
            {
                throw new IOException(string.Format("{0}: {1} bytes, expected {2}", entry.url, size, entry.size));
            }
            if (entry.checksum != null && !checksum.Equals(entry.checksum, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException(entry.url + ": wrong checksum " + checksum);
            }
            return new FileInfo(download.destinationFilePath);
        }
    }
}

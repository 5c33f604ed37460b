/*
 * Reads and writes whole files, with UTF-8 for text. Text writes go through WriteBytes, which
 * creates the folder first.
 */
using System.IO;
using System.Text;

namespace QuateVia.files
{
    /// <summary>
    /// Reads and writes whole files; writing makes the file's folder when missing.
    /// </summary>
    public static class FileOperations
    {
        public static string ReadTextFile(FileInfo file)
        {
            return File.ReadAllText(file.FullName, Encoding.UTF8);
        }

        public static void WriteTextFile(FileInfo file, string text)
        {
            WriteBytes(file, Encoding.UTF8.GetBytes(text));
        }

        public static byte[] ReadBytes(FileInfo file)
        {
            return File.ReadAllBytes(file.FullName);
        }

        public static void WriteBytes(FileInfo file, byte[] bytes)
        {
            file.Directory.Create();
            File.WriteAllBytes(file.FullName, bytes);
            // Refresh updates the cached Exists and Length of the FileInfo after the write.
            file.Refresh();
        }
    }
}

using System.IO;

namespace Mivolin.Common.Utility
{
    public interface IFileZipper
    {
        /// <summary>
        /// Zips the folder's files that match the pattern into zipName, a full path or a name
        /// inside the folder, and returns the zip.
        /// </summary>
        FileInfo ZipFiles(DirectoryInfo folder, string pattern, string zipName);
    }
}

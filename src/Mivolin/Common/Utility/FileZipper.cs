using System.IO;
using System.IO.Compression;

namespace Mivolin.Common.Utility
{
    public class FileZipper : IFileZipper
    {
        public FileInfo ZipFiles(DirectoryInfo folder, string pattern, string zipName)
        {
            // A bare name lands in the folder; a full path is kept as it is.
            var zipPath = Path.Combine(folder.FullName, zipName);
            using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                foreach (var file in folder.GetFiles(pattern))
                {
                    zip.CreateEntryFromFile(file.FullName, file.Name);
                }
            }
            return new FileInfo(zipPath);
        }
    }
}

using System;
using System.IO;

namespace Mivolin.Common.IO
{
    public class FileManager : IFileManager
    {
        public void DeleteFolder(string folderToDelete, bool recursive)
        {
            if (Directory.Exists(folderToDelete))
                Directory.Delete(folderToDelete, recursive);
        }

        public void CreateFolder(string folderPath)
        {
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);
        }

        public void DeleteFile(string filename)
        {
            if (File.Exists(filename))
                File.Delete(filename);
        }

        public void CreateFile(string filename, string text)
        {
            string tempFilename = filename + "temp";
            StreamWriter writer = File.CreateText(tempFilename);
            writer.Write(text);
            writer.Close();
            MoveFile(tempFilename, filename);
        }

        public FileStream LockFile(string filePath)
        {
            return File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public void UnLockFile(FileStream stream)
        {
            if (stream != null)
                stream.Close();
        }

        public void MoveFile(string filename, string newFileName)
        {
            if (File.Exists(filename))
            {
                if (File.Exists(newFileName))
                {
                    File.Delete(newFileName);
                }

                File.Move(filename, newFileName);
            }
        }

        public void DeleteFileRetryEnabled(string filename, int numberOfSecondsToRetryFor)
        {
            var tries = 0;
            do
            {
                tries += 1;
                try
                {
                    if (File.Exists(filename))
                        File.Delete(filename);
                }
                catch (Exception)
                {
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }
                break;
            } while (tries < numberOfSecondsToRetryFor);
        }

        public FileInfo[] GetFiles(string directory, string searchPattern)
        {
            var files = new FileInfo[0];

            if (Directory.Exists(directory))
            {
                var dirInfo = new DirectoryInfo(directory);
                files = dirInfo.GetFiles(searchPattern);
            }

            return files;
        }

        public DirectoryInfo CreateTemporaryDirectory()
        {
            return Directory.CreateDirectory(
              string.Format("{0}{1}{2}", System.IO.Path.GetTempPath(), Path.DirectorySeparatorChar, Guid.NewGuid()));
        }
    }
}

/*
 * Wraps System.IO file and folder calls so that most of them do nothing when the target is absent,
 * rather than throwing. CreateFile relies on MoveFile: it writes the text to a side file and then
 * moves that file over the target. LockFile and UnLockFile work as a pair: the stream returned by
 * the first must be handed to the second to release the lock.
 */
using System;
using System.IO;

namespace Mivolin.Common.IO
{
    public class FileManager : IFileManager
    {
        public void DeleteFolder(String folderToDelete, bool recursive)
        {
            // Without recursive, Directory.Delete throws if the folder still has contents.
            if (Directory.Exists(folderToDelete))
                Directory.Delete(folderToDelete, recursive);
        }

        public void CreateFolder(String folderPath)
        {
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);
        }

        public void DeleteFile(String filename)
        {
            if (File.Exists(filename))
                File.Delete(filename);
        }

        public void CreateFile(String filename, String text)
        {
            // The text goes to a neighbouring file first, so out.txt is written through
            // out.txttemp, and the target is replaced only once writing has finished.
            var tempFileNameForNow = filename + "temp";
            using (var sw = File.CreateText(tempFileNameForNow))
            {
                sw.Write(text);
            }
            
            MoveFile(tempFileNameForNow, filename);
        }

        public FileStream LockFile(String filePath)
        {
            // Read access with FileShare.Read lets others read the file but not write or delete it
            // while the stream is open. A missing file throws.
            return File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public void UnLockFile(FileStream stream)
        {
            if (stream != null)
                stream.Close();
        }

        public void MoveFile(String filename, String newFileName)
        {
            if (File.Exists(filename))
            {
                // File.Move throws if the destination exists, so any old target is deleted first.
                // A missing source makes the whole method a no-op.
                if (File.Exists(newFileName))
                {
                    File.Delete(newFileName);
                }
                File.Move(filename, newFileName);
            }
        }

        public void DeleteFileRetryEnabled(String filename, int numberOfSecondsToRetryFor)
        {
            int numberOfTries = 0;
            // The do-while makes at least one attempt even for a count of zero or less. Each
            // failure waits one second, and the count caps the number of attempts. No exception
            // escapes: after the last failed attempt the method just returns.
            do
            {
                numberOfTries++;
                try
                {
                    if(File.Exists(filename))
                        File.Delete(filename);
                    break;
                }
                catch (Exception)
                {
                    System.Threading.Thread.Sleep(1000);
                    continue;
                }

            } while (numberOfTries < numberOfSecondsToRetryFor);
        }

        public FileInfo[] GetFiles(string directory, string searchPattern)
        {
            // When the directory is missing, an empty array comes back, not null.
            FileInfo[] files = new FileInfo[0];
            if (Directory.Exists(directory))
            {
                var dirInfo = new DirectoryInfo(directory);
                files = dirInfo.GetFiles(searchPattern);
            }

            return files;
        }

        public DirectoryInfo CreateTemporaryDirectory()
        {
            return Directory.CreateDirectory(string.Format("{0}{1}{2}", Path.GetTempPath(), Path.DirectorySeparatorChar, Guid.NewGuid()));
        }
    }
}

/*
 * Declares file and folder operations behind an interface that returns System.IO types, so callers
 * can use them without touching the file system directly. The FileStream that LockFile returns has
 * the same type that UnLockFile takes, which pairs the two calls.
 */
using System.IO;

namespace Mivolin.Common.IO
{
    public interface IFileManager
    {
        void DeleteFolder(string folderToDelete, bool recusive);
        void CreateFolder(string folderPath);
        void DeleteFile(string filename);
        void CreateFile(string filename, string text);
        void MoveFile(string filename, string newFileName);
        FileStream LockFile(string filePath);
        void UnLockFile(FileStream stream);
        void DeleteFileRetryEnabled(string filename, int numberOfSecondsToRetryFor);
        FileInfo[] GetFiles(string directory, string searchPattern);
        DirectoryInfo CreateTemporaryDirectory();
    }
}

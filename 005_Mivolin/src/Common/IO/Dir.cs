using System.IO;

namespace Mivolin.Common.IO
{
	[CoverageEx]
	public class Dir
    {
        public static char Sep
        {
            get
            {
                return Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Returns the given path with a directory separator path appended to the end if there is not already one there
        /// </summary>
        /// <param name="path">The path</param>
        /// <returns>The same or new path with the directory separator</returns>
        public static string AddSepertaorAtEnd(string path)
        {
            if (path[path.Length - 1] != Sep)
            {
                return path + Sep;
            }

            return path;
        }
	}
}

/*
 * Helpers for the platform's directory separator and for making a path end with one.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Mivolin.Common.IO
{
    [ExcludeFromCodeCoverage]
    public class Dir
    {
        public static char Sep
        {
            get
            {
                return Path.DirectorySeparatorChar;
            }
        }

        public static string AddSepertaorAtEnd(string path)
        {
            // An empty string throws here because index -1 is read. C:\a becomes C:\a\, and C:\a\
            // is returned unchanged.
            if (path[path.Length - 1] != Sep)
                return path + Sep;

            return path;    
        }
    }
}

/*
 * Returns the folder that holds the assembly containing this code, with a trailing separator, so
 * C:\app\x.dll gives C:\app\ and a file name can be appended directly.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;

namespace Mivolin.Common.IO
{
    [ExcludeFromCodeCoverage]
    public class Current
    {
        public static string Directory
        {
            get
            {
                return string.Format("{0}{1}", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                     Path.DirectorySeparatorChar);
            }
        }
    }
}

using System.IO;
using System.Reflection;

namespace Mivolin.Common.IO
{
	[CoverageEx]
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

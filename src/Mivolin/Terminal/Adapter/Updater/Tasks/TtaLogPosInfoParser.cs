using System.IO;
using System.Text.RegularExpressions;
using Mivolin.Integ.Domain;

namespace Mivolin.Terminal.Adapter.Updater.Tasks
{
	public class TtaLogPosInfoParser
	{
		public POSInformation ParseTTALog(string logPath)
		{
			POSInformation posInfo = null;

			// Make a copy of the file (logging continues to append, so make a copy now to ensure we don't lock the file)
			var tempFile = Path.GetTempFileName();
			try
			{
				File.Copy(logPath, tempFile, overwrite: true);

				var logLines = File.ReadAllLines(tempFile);

				// Scans from the end, so the newest POSInformation line in the file wins.
				for (var lineNo = logLines.Length - 1; lineNo >= 0; lineNo--)
				{
					posInfo = TryParsePosInformation(logLines[lineNo]);
					if (posInfo != null)
					{
						break;
					}
				}
			}
			finally
			{
				// The temp copy is deleted even if copying or reading throws.
				File.Delete(tempFile);
			}

			return posInfo;
		}

		private POSInformation TryParsePosInformation(string line)
		{
			// Group 1 is the log prefix, which is ignored. Values may be empty but cannot contain
			// a single quote.
			var regex = new Regex("^(.+?) - POSInformation - Vendor: '([^']*)', Name: '([^']*)', Version: '([^']*)', Site Ref: '([^']*)'$");
			var match = regex.Match(line);
			if (match.Success)
			{
				var vendor = match.Groups[2];
				var name = match.Groups[3];
				var version = match.Groups[4];
				var siteRef = match.Groups[5];

				return new POSInformation(vendor.ToString(), name.ToString(), version.ToString(), siteRef.ToString());
			}
			else
			{
				return null;
			}
		}
	}
}

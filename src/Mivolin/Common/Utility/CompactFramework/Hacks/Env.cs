/*
 * Static access to environment facts: the new-line text, the user name, the computer name, and the
 * client device name stored in the current user's registry for this session.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Mivolin.Common.Utility.CompactFramework.Hacks
{
    [ExcludeFromCodeCoverage]
    public class Env
    {
        /// <summary>
        /// Both readonly fields are read once when the type initializes and do not change
        /// afterwards.
        /// </summary>
        public static readonly String NewLine = Environment.NewLine;

        public static readonly String UserName = Environment.UserName;

        public static String DefaultPOSName
        {
            get
            {
                // Read on each access, unlike the two fields above.
                return SystemInformation.ComputerName;
            }
        }

        public static string GetRemoteDeviceName()
        {
            if (Registry.CurrentUser == null) return null;

            using(RegistryKey volatileEnvSubKeyCurrentUser = Registry.CurrentUser.OpenSubKey("Volatile Environment"))
            {
                if (volatileEnvSubKeyCurrentUser == null)
                {
                    return null;
                }

                // The subkey name is the process's session number as text, so session 2 opens
                // subkey 2. Null comes back at any missing step.
                using (RegistryKey volatileEnvSubKeyProcessId = volatileEnvSubKeyCurrentUser.OpenSubKey(System.Diagnostics.Process.GetCurrentProcess().SessionId.ToString()))
                {
                    if (volatileEnvSubKeyProcessId == null)
                    {
                        return null;
                    }

                    object deviceName = volatileEnvSubKeyProcessId.GetValue("CLIENTNAME");

                    return deviceName != null ? deviceName.ToString() : null;
                }
            }
        }
    }
}

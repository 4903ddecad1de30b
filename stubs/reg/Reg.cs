// Stand-in for Windows' reg.exe, "add" only: writes through Microsoft.Win32.Registry, so the
// value lands in the store that Mono's registry reads (MONO_REGISTRY_PATH for HKLM).
//   reg add KEY /v NAME|/ve [/t REG_SZ|REG_DWORD] [/d DATA] [/f]
using System;
using Microsoft.Win32;

public static class Reg
{
    public static int Main(string[] args)
    {
        if (args.Length < 2 || !args[0].Equals("add", StringComparison.OrdinalIgnoreCase))
        {
            Console.Error.WriteLine("usage: reg add KEY /v NAME|/ve [/t TYPE] [/d DATA] [/f]");
            return 1;
        }

        var key = ExpandRoot(args[1]);
        string name = null;
        var type = "REG_SZ";
        var data = "";
        for (var i = 2; i < args.Length; i++)
        {
            switch (args[i].ToLowerInvariant())
            {
                case "/v": name = args[++i]; break;
                case "/ve": name = ""; break;
                case "/t": type = args[++i].ToUpperInvariant(); break;
                case "/d": data = args[++i]; break;
                // /f is accepted and ignored, so an existing value is always overwritten, whereas
                // reg.exe without /f asks before overwriting.
                case "/f": break;
                default: Console.Error.WriteLine("reg: unknown option " + args[i]); return 1;
            }
        }

        if (name == null)
        {
            Console.Error.WriteLine("reg: give /v NAME or /ve");
            return 1;
        }

        switch (type)
        {
            case "REG_DWORD": Registry.SetValue(key, name, int.Parse(data), RegistryValueKind.DWord); break;
            case "REG_SZ": Registry.SetValue(key, name, data, RegistryValueKind.String); break;
            // Only REG_SZ and REG_DWORD are written here, while reg.exe also accepts other types
            // such as REG_MULTI_SZ.
            default: Console.Error.WriteLine("reg: unsupported type " + type); return 1;
        }
        return 0;
    }

    private static string ExpandRoot(string key)
    {
        if (key.StartsWith(@"HKLM\", StringComparison.OrdinalIgnoreCase)) return @"HKEY_LOCAL_MACHINE\" + key.Substring(5);
        if (key.StartsWith(@"HKCU\", StringComparison.OrdinalIgnoreCase)) return @"HKEY_CURRENT_USER\" + key.Substring(5);
        return key;
    }
}

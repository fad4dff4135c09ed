// Stand-in for reg.exe's "export <key> <file>" and "import <file>" (part of the outside-programs stand-in): export
// writes the key, its values and its subkeys to a .reg file (the text of regedit's format, UTF-16); import writes the
// keys and values of such a file into the registry, adding and overwriting, as reg.exe does. The registry is the one
// that the process sees: under Mono, HKLM in $MONO_REGISTRY_PATH/LocalMachine and HKCU in ~/.mono/registry. The
// /reg:32 and /reg:64 views are one registry there. Exit code 1 when the key to export does not exist.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace UpdateOutsidePrograms
{
    internal static class RegistryFile
    {
        public static int Run(string[] args)
        {
            if (args.Length > 2 && args[0].Equals("export", StringComparison.OrdinalIgnoreCase))
                return Export(args[1], args[2]);
            if (args.Length > 1 && args[0].Equals("import", StringComparison.OrdinalIgnoreCase))
                return Import(args[1]);
            return 0;
        }

        private static RegistryKey Root(string keyName, out string subKey)
        {
            var slash = keyName.IndexOf('\\');
            subKey = slash < 0 ? string.Empty : keyName.Substring(slash + 1);
            switch ((slash < 0 ? keyName : keyName.Substring(0, slash)).ToUpperInvariant())
            {
                case "HKLM":
                case "HKEY_LOCAL_MACHINE":
                    return Registry.LocalMachine;
                case "HKCU":
                case "HKEY_CURRENT_USER":
                    return Registry.CurrentUser;
                default:
                    throw new ArgumentException("Unknown root key: " + keyName);
            }
        }

        private static int Export(string keyName, string file)
        {
            using (var key = Root(keyName, out var subKey).OpenSubKey(subKey))
            {
                if (key == null)
                {
                    Console.Error.WriteLine("ERROR: The system was unable to find the specified registry key or value.");
                    return 1;
                }
                var text = new StringBuilder("Windows Registry Editor Version 5.00\r\n");
                Write(key, text);
                File.WriteAllText(file, text.ToString(), Encoding.Unicode);
            }
            return 0;
        }

        private static void Write(RegistryKey key, StringBuilder text)
        {
            text.Append("\r\n[").Append(key.Name).Append("]\r\n");
            foreach (var name in key.GetValueNames())
            {
                var value = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                text.Append(name.Length == 0 ? "@" : Quote(name)).Append('=').Append(Format(key.GetValueKind(name), value)).Append("\r\n");
            }
            foreach (var name in key.GetSubKeyNames())
            {
                using (var subKey = key.OpenSubKey(name))
                    Write(subKey, text);
            }
        }

        private static string Format(RegistryValueKind kind, object value)
        {
            switch (kind)
            {
                case RegistryValueKind.String:
                    return Quote((string)value);
                case RegistryValueKind.DWord:
                    return "dword:" + ((int)value).ToString("x8");
                case RegistryValueKind.QWord:
                    return "hex(b):" + Hex(BitConverter.GetBytes((long)value));
                case RegistryValueKind.ExpandString:
                    return "hex(2):" + Hex(Encoding.Unicode.GetBytes(value + "\0"));
                case RegistryValueKind.MultiString:
                    return "hex(7):" + Hex(Encoding.Unicode.GetBytes(string.Concat(((string[])value).Select(s => s + "\0")) + "\0"));
                default:
                    return "hex:" + Hex((byte[])value);
            }
        }

        private static int Import(string file)
        {
            RegistryKey key = null;
            try
            {
                foreach (var line in File.ReadAllLines(file).Where(l => l.Length > 0))
                {
                    if (line[0] == '[')
                    {
                        key?.Close();
                        key = Root(line.Substring(1, line.Length - 2), out var subKey).CreateSubKey(subKey);
                        continue;
                    }
                    if (key == null)
                        continue;
                    var end = 0;
                    var name = line[0] == '@' ? string.Empty : Unquote(line, 0, out end);
                    var value = line.Substring(end + 2);
                    if (value.StartsWith("\""))
                        key.SetValue(name, Unquote(value, 0, out end), RegistryValueKind.String);
                    else if (value.StartsWith("dword:"))
                        key.SetValue(name, unchecked((int)Convert.ToUInt32(value.Substring(6), 16)), RegistryValueKind.DWord);
                    else if (value.StartsWith("hex(b):"))
                        key.SetValue(name, BitConverter.ToInt64(Bytes(value), 0), RegistryValueKind.QWord);
                    else if (value.StartsWith("hex(2):"))
                        key.SetValue(name, Encoding.Unicode.GetString(Bytes(value)).TrimEnd('\0'), RegistryValueKind.ExpandString);
                    else if (value.StartsWith("hex(7):"))
                        key.SetValue(name, Encoding.Unicode.GetString(Bytes(value)).TrimEnd('\0').Split('\0'), RegistryValueKind.MultiString);
                    else if (value.StartsWith("hex:"))
                        key.SetValue(name, Bytes(value), RegistryValueKind.Binary);
                }
            }
            finally
            {
                key?.Close();
            }
            return 0;
        }

        private static string Quote(string text) => "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        /// <summary>The text quoted from its opening quote at <paramref name="start"/>; end: its closing quote.</summary>
        private static string Unquote(string line, int start, out int end)
        {
            var text = new StringBuilder();
            for (end = start + 1; line[end] != '"'; end++)
                text.Append(line[end] == '\\' ? line[++end] : line[end]);
            return text.ToString();
        }

        private static string Hex(byte[] bytes) => string.Join(",", bytes.Select(b => b.ToString("x2")));

        private static byte[] Bytes(string value)
        {
            var hex = value.Substring(value.IndexOf(':') + 1);
            return hex.Length == 0 ? new byte[0] : hex.Split(',').Select(b => Convert.ToByte(b, 16)).ToArray();
        }
    }
}

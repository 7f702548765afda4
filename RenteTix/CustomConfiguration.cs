using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RenteTix
{
    /// <summary>
    /// Per-user key/value settings loaded once from custom.config and rewritten in full on every
    /// SetValue.
    /// </summary>
    internal static class CustomConfiguration
    {
        static Dictionary<string, string> keyValues;

        static string ConfigFileName;

        public static string Path
        {
            get
            {
                var p = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                p += "\\ET\\MapViewer\\";
                // Creates the folder on every access so callers can write into it without checking
                // first.
                System.IO.Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string ColorRampConfigFile
        {
            get
            {
                return Path + "ColorRamps.config";
            }
        }

        static CustomConfiguration()
        {
            // Path already ends with a separator, so the extra one yields a doubled backslash,
            // which Windows path APIs accept.
            ConfigFileName = Path + "\\custom.config";
            keyValues = new Dictionary<string, string>();

            // A line without '=' is passed over, and a later duplicate key wins.
            try
            {
                if (File.Exists(ConfigFileName))
                {
                    string[] lines = File.ReadAllLines(ConfigFileName);
                    foreach (string line in lines)
                    {
                        // Splits on the first '=' only, so the value may hold '=' itself.
                        string[] parts = line.Split(new char[] { '=' }, 2);
                        if (parts.Length < 2) continue;
                        parts[0] = parts[0].Trim();
                        parts[1] = parts[1].Trim();
                        keyValues[parts[0]] = parts[1];
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Get a parameter value if it exists.
        /// Where it does not exist an empty string is returned.
        /// </summary>
        public static string GetValue(string key)
        {
            string v;
            if (keyValues.TryGetValue(key, out v))
                return v;
            else
                return "";
        }

        /// <summary>
        /// Sets a parameter value.
        /// </summary>
        public static void SetValue(string key, string value)
        {
            if (keyValues.ContainsKey(key))
            {
                keyValues[key] = value;
            }
            else
            {
                keyValues.Add(key, value);
            }
            // Writes the whole dictionary back each time.
            string[] lines = keyValues.Select((kvp) => kvp.Key + "=" + kvp.Value).ToArray();
            System.IO.File.WriteAllLines(ConfigFileName, lines);
        }

    }

}

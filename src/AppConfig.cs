/*
 * Gathers settings into one shared static case-insensitive string dictionary, filled from "/name"
 * or "/name=value" command-line arguments and from string values under the current user's
 * SOFTWARE\SolvazaDAV registry key; set writes a value back to that key without changing the
 * dictionary.
 */
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace ElraRix {
    public sealed class AppConfig: StringDictionary {
        private static StringDictionary cfg = new StringDictionary();

        public static StringDictionary Data {
            get { return cfg; }
        }
    
        /// <summary>
        /// Import command line arguments
        /// </summary>
        public static void import(string[] args) {
            // "/Port=80" stores "80" under "port"; arguments not starting with a slash are
            // skipped.
            Regex arg = new Regex(@"^/([\w?_-]+)(?:=(.+))?$");
            System.Text.RegularExpressions.Match result;

            foreach(string a in args) {
                result = arg.Match(a);
                if(result.Success) {
                    if(result.Groups.Count == 3) {
                        // Add throws on a key already present, so a repeated argument aborts the
                        // import.
                        Data.Add(result.Groups[1].Value.ToLowerInvariant(), result.Groups[2].Value);
                    }
                    else {
                        Data.Add(result.Groups[1].Value.ToLowerInvariant(), null);
                    }
                }
            }

        }

        /// <summary>
        /// Import registry key values
        /// </summary>
        public static void importRegistry() {
            try {
                // A missing key makes OpenSubKey return null, and the exception is swallowed
                // below, leaving Data unchanged; non-string values such as DWORDs are skipped.
                RegistryKey pKey = Registry.CurrentUser.OpenSubKey("SOFTWARE").OpenSubKey("SolvazaDAV");

                foreach(string name in pKey.GetValueNames()) {
                    object val = pKey.GetValue(name);
                    if(val is string)
                        Data.Add(name.ToLowerInvariant(), val as string);
                }
            }
            catch(System.Exception) { }
        }

        public static bool set(string key, string value) {
            try {
                Registry.CurrentUser.OpenSubKey("SOFTWARE", true).CreateSubKey("SolvazaDAV").SetValue(key, value);
                return true;
            }
            catch(System.Exception) { }
            return false;
        }

    
    }
}

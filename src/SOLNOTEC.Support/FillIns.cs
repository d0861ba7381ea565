/*
 * Loads string parameters for a module from a JSON array of key/value entries into a
 * case-insensitive dictionary when the object is constructed, and getParameter reads them back
 * with a fallback. The file name is built from the calling assembly's name and an optional pairing
 * suffix inside Folder. A missing file leaves the dictionary empty, while any read or parse error
 * clears it and is logged. In either case every lookup returns its fallback.
 */
using Crestron.SimplSharp;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace SOLNOTEC.Support
{    
    public class FillInEntry
    {        
        private string _key;
        private string _value;

        public string key
        {
            get { return _key; }
            set { _key = value; }
        }

        public string value
        {
            get { return _value; }
            set { _value = value; }
        }
    }

    public class FillIns
    {
        /// <summary>Folder of the parameter files, /user/Data unless pointed elsewhere.</summary>
        public static string Folder = "/user/Data";

        /// <summary>
        /// Keys match ignoring case, so "Port" and "port" are one entry.
        /// </summary>
        private readonly Dictionary<string, string> dictionary_fillIns
            = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public FillIns(Assembly sender, string paired = "")
        {            
            // empty until known, so the log can report it
            string filePath = string.Empty;

            try
            {
                string moduleName = sender.GetName().Name;

                string pairing =
                    string.IsNullOrEmpty(paired) ? string.Empty : ("-" + paired);

                // For assembly "Mod" with paired "A", this gives
                // /user/Data/SOLNOTEC-Mod-A-Parameters.json; with paired empty, it gives
                // /user/Data/SOLNOTEC-Mod-Parameters.json.
                filePath = Path.Combine(Folder, "SOLNOTEC-" + moduleName + pairing + "-Parameters.json");
                // A missing file is not an error and is not logged.
                if (!File.Exists(filePath))
                    return;

                var fillins = JsonConvert.DeserializeObject<List<FillInEntry>>(File.ReadAllText(filePath));
                if (fillins == null)
                    return;

                foreach (var item in fillins)
                {
                    // Null entries and blank keys are skipped; trimming lets " port " and "port"
                    // collide.
                    var key = item?.key?.Trim();
                    if (string.IsNullOrEmpty(key))
                        continue;

                    if (dictionary_fillIns.ContainsKey(key))
                        ErrorLog.Warn($"FillIns: {filePath} has duplicate key '{key}'; last occurrence wins");

                    // A null value is stored as null, and getParameter then treats it as missing
                    // and returns the fallback.
                    dictionary_fillIns[key] = item.value?.Trim();
                }
            }
            catch (Exception e)
            {
                // Clearing drops entries added before the failure, so a partly read file never
                // leaves a mix of loaded values.
                dictionary_fillIns.Clear();
                ErrorLog.Exception($"FillIns: bad json file {filePath}", e);                
            }
        }

        public string getParameter(string key, string useInstead = "")
        {
            // a null key can never be found; index access with null throws
            if (key == null)
                return useInstead;

            // The lookup trims the key the same way the loader did.
            return dictionary_fillIns.TryGetValue(key.Trim(), out var value) && value != null ? value : useInstead;
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SOLNOTEC.License;

namespace SOLNOTEC.Support
{
    /// <summary>
    /// File helpers for the licence folders. Folder names are relative, with back-slashes
    /// (@"\Licens\Entries"), and are mapped under Root.
    /// </summary>
    public static class SOLNOTECFile
    {
        #region Settings

        /// <summary>Base folder, SOLNOTECLicensePaths.cRoot unless pointed elsewhere.</summary>
        public static string Root = SOLNOTECLicensePaths.cRoot;

        #endregion

        #region Public Methods

        /// <summary>Full path of a relative folder under Root.</summary>
        public static string PathOf(string folder)
        {
            string relative = (folder ?? string.Empty).Replace('\\', '/').Trim('/');
            return relative.Length == 0 ? Root : Path.Combine(Root, relative);
        }

        /// <summary>Creates the folder when it is missing.</summary>
        public static void EnsureDirectory(string folder)
        {
            Directory.CreateDirectory(PathOf(folder));
        }

        /// <summary>Bare names of the files in the folder matching the pattern; none when the folder is missing.</summary>
        public static IEnumerable<string> List(string folder, string pattern)
        {
            string path = PathOf(folder);
            if (!Directory.Exists(path)) return new List<string>();
            return Directory.GetFiles(path, pattern).Select(Path.GetFileName).ToList();
        }

        /// <summary>True when the named file exists in the folder.</summary>
        public static bool Exists(string folder, string name)
        {
            return File.Exists(Path.Combine(PathOf(folder), name));
        }

        /// <summary>Writes the content to a temporary file, then renames it over the named file.</summary>
        public static void WriteAtomic(string folder, string name, string content)
        {
            EnsureDirectory(folder);
            string path = Path.Combine(PathOf(folder), name);
            string temp = path + ".tmp";
            File.WriteAllText(temp, content ?? string.Empty);
            File.Move(temp, path, true);
        }

        /// <summary>Deletes the named file.</summary>
        public static void Delete(string folder, string name)
        {
            File.Delete(Path.Combine(PathOf(folder), name));
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using SOLNOTEC.Support;

namespace SOLNOTEC.License
{
	/// <summary>License file name conventions, file scanning, and development/flag checks.</summary>
	public static class SOLNOTECLicenseFiles
	{
		/// <summary>Diagnostic write hook.</summary>
		public static Action<string> onConsole;
		/// <summary>Exception hook.</summary>
		public static Action<string, Exception> onException;

		// Ensures the license subfolders exist.
		public static void ensureDirs()
		{
			if (onConsole != null) onConsole("ensureDirs()");
			try
			{
				SOLNOTECFile.EnsureDirectory(@"\Licens\Entries");
				SOLNOTECFile.EnsureDirectory(@"\Licens\Active");
				SOLNOTECFile.EnsureDirectory(@"\Licens\Rejected");
			}
			catch (Exception ex) { if (onException != null) onException("ensureDirs()", ex); }
		}

		// Deletes every file directly in the given folder — one level only.
		public static void clearFolder(string folder)
		{
			if (onConsole != null) onConsole("clearFolder(" + folder);
			try
			{
				foreach (string n in SOLNOTECFile.List(folder, "*"))
					delete(folder, n);
			}
			catch (Exception ex) { if (onException != null) onException("clearFolder()", ex); }
		}

		// Builds the license file name key~sku[~id[~version]] from sanitised parts.
		public static string entryName(string sku, string key, string id = "", string version = "")
		{
			if (onConsole != null) onConsole("entryName(" + sku + ", " + id + ", " + version);
			string k = string.Format("{0}{1}{2}", fileKey(key), '~', sku);
			string i = fileId(id);
			string v = fileVersion(version);
			if (v != string.Empty) return string.Format("{0}{1}{2}{3}{4}", k, '~', i, '~', v);
			if (i != string.Empty) return string.Format("{0}{1}{2}", k, '~', i);
			return k;
		}

		// Keeps only digits and dots (max 16 chars).
		public static string fileVersion(string version)
		{
			if (onConsole != null) onConsole("fileVersion");
			string s = "";
			string v = (version ?? string.Empty).Trim();
			for (int i = 0; i < v.Length; i++)
			{
				char c = v[i];
				if (s.Length == 16) break;
                if (c == '.' || c >= '0' && c <= '9') s += c.ToString();
			}
			return s;
		}

		// Keeps only digits and letters (max 32 chars).
		public static string fileId(string id)
		{
			if (onConsole != null) onConsole("fileId");
			string s = "";
			string v = (id ?? string.Empty).Trim();
			for (int i = 0; i < v.Length; i++)
			{
				char c = v[i];
				if (s.Length == 32) break;
				if (c >= '0' && c <= '9' || c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z') s += c.ToString();
			}
			return s;
		}

		// Upper-cases the key; rejects keys longer than 64 chars or holding anything but hex digits and '-'.
		public static string fileKey(string key)
		{
			if (onConsole != null) onConsole("fileKey");

			string k = (key ?? string.Empty).Trim().ToUpper();
			if (k.Length > 64) return "Invalid key";

			foreach (char c in k) { if (c != '-' && (c < '0' || c > '9') && (c < 'A' || c > 'F')) return "Invalid key"; }
			return k;
		}

		// The site licence key's file name.
		public static string siteName(string key)
		{
			if (onConsole != null) onConsole("siteName");
			return entryName(SOLNOTECLicensePaths.cSiteSku, key);
		}

		// Writes an empty flag file into a folder; logs and swallows errors.
		public static void writeFlag(string folder, string name)
		{
			if (onConsole != null) onConsole("writeFlag(" + folder + ", " + name);
            flagWrite(folder, name);
		}

		static void flagWrite(string folder, string name)
		{
			if (onConsole != null) onConsole("flagWrite(" + folder + ", " + name);
			try
			{
				if (SOLNOTECFile.Exists(folder, name)) return;
				SOLNOTECFile.WriteAtomic(folder, name, string.Empty);
			}
			catch (Exception ex) { if (onException != null) onException("flagWrite()", ex); }
		}

		// Deletes the named file; swallows and logs errors.
		public static void delete(string folder, string name)
		{
			if (onConsole != null) onConsole("delete(" + folder + ", " + name);
			try { SOLNOTECFile.Delete(folder, name); }
			catch (Exception ex) { if (onException != null) onException("delete()", ex); }
		}

		// Splits a file name on '~' into key / sku / id / version; no markers means a flag file (sku = whole name).
		public static SkuKey parse(string name)
		{
			if (onConsole != null) onConsole("parse(" + name);
			string[] tokens = (name ?? string.Empty).Split('~');
			bool isEntry = tokens.Length >= 2 && tokens.Length <= 4;
			return new SkuKey
			{
				sku = isEntry ? tokens[1] : (name ?? string.Empty), // SKU is the second token; flags keep the whole name as their SKU
				key = isEntry ? tokens[0] : string.Empty,
				id = isEntry && tokens.Length >= 3 ? tokens[2] : string.Empty,
				version = isEntry && tokens.Length == 4 ? tokens[3] : string.Empty,
				isEntry = isEntry
			};
		}

		// Parses every file in a folder into SkuKey entries.
		public static List<SkuKey> list(string folder)
		{
			if (onConsole != null) onConsole("list(" + folder);
			var l = new List<SkuKey>();
			try { foreach (string n in SOLNOTECFile.List(folder, "*")) l.Add(parse(n)); }
			catch (Exception ex) { if (onException != null) onException("list()", ex); }
			return l;
		}

		// Reads the <version> value from the assembly's embedded DeviceModelInfo.xml resource.
		public static string driverVersion(Assembly assembly)
		{
			if (onConsole != null) onConsole("driverVersion()");
			try
			{
				string version = String.Empty;
				string suffix = assembly.GetName().Name + ".DeviceModelInfo.xml";
				string[] names = assembly.GetManifestResourceNames();
				foreach (string name in names)
				{
					if (name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
					{
						using (Stream stream = assembly.GetManifestResourceStream(name))
						using (StreamReader reader = new StreamReader(stream))
						{
							Match match = Regex.Match(reader.ReadToEnd(), @"<version>(.*?)</version>");
							if (match.Success)
							{
								version = match.Groups[1].Value;
								break;
							}
						}
					}
				}
				return version;
			}
			catch (Exception ex) { if (onException != null) onException("driverVersion()", ex); }
			return String.Empty;
		}

		// Dev environment if the Development marker file exists.
		public static bool isDevelopment()
		{
			if (onConsole != null) onConsole("isDevelopment()");
			try
			{
				return SOLNOTECFile.Exists(@"\", "Development");
			}
			catch (Exception ex) { if (onException != null) onException("isDevelopment()", ex); }
			return false;
		}

		// True when a flag file for the SKU, or the global flag, exists in the folder.
		public static bool flagExists(string folder, string sku)
		{
			if (onConsole != null) onConsole("flagExists(" + folder + ", " + sku);
			try
			{
				if (SOLNOTECFile.Exists(folder, sku)) return true;
				if (SOLNOTECFile.Exists(folder, SOLNOTECLicensePaths.cAll)) return true;
			}
			catch (Exception ex) { if (onException != null) onException("flagExists()", ex); }
			return false;
		}
	}
}

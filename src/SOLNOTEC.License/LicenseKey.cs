using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using SOLNOTEC.Support;
using Crestron.SimplSharp;

[assembly: InternalsVisibleTo("SOLNOTEC.SDK.Fenverel.LinkIT.Tests")]

namespace SOLNOTEC.License
{
	public static class SOLNOTECLicenseKey
	{
		/// <summary>Diagnostic write hook.</summary>
		public static Action<string> onConsole;
		/// <summary>Exception hook.</summary>
		public static Action<string, Exception> onException;

		public static string MAC()
		{
			if (onConsole != null) onConsole("MAC()");
			try { return CrestronEthernetHelper.GetEthernetParameter(CrestronEthernetHelper.ETHERNET_PARAMETER_TO_GET.GET_MAC_ADDRESS, 0).ToUpper(); }
			catch (Exception ex) { if (onException != null) onException("MAC()", ex); return String.Empty; }
		}

		// Builds the key from the dll name and MAC: the MD5 hex digest's first 28 chars in dash-separated groups of 4.
		public static string getKey(string dll, string mac)
		{
			if (onConsole != null) onConsole("getKey(" + dll);
			try { return generate(generate(dll, mac)); }
			catch (Exception ex) { if (onException != null) onException("getKey()", ex); }
			return String.Empty;
		}

		static string generate(string s, string indigenous)
		{
			if (onConsole != null) onConsole("generate(" + s);

			string s1 = s.ToUpper() + "<salt>" + indigenous.ToUpper();

			Encoder encoder = Encoding.Unicode.GetEncoder();

			byte[] bytes = new byte[s1.Length * 2];

			encoder.GetBytes(s1.ToCharArray(), 0, s1.Length, bytes, 0, true);

			using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
			{
				byte[] hash = md5.ComputeHash(bytes);
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < hash.Length; i++)
					sb.Append(hash[i].ToString("X2"));
				return sb.ToString();
			}
		}

		static string generate(string s)
		{
			if (onConsole != null) onConsole("generate()");
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < 28; i += 4)
			{
				int j = 0;
				for (j = i; j < 4 + i; j++) sb.Append(s[j]);
				if (j == 28) break;
				sb.Append('-');
			}
			return sb.ToString();
		}
	}

	/// <summary>The driver's licence state: a key from the configuration or from a key file, checked against this processor's MAC.</summary>
	public class LicenseKey : IDisposable
	{
		/// <summary>Raised on every change of isLicensed (also from the timer thread).</summary>
		public Action onLicensed;

		const string cEntries = @"\Licens\Entries";
		const string cActive = @"\Licens\Active";
		const string cInvalid = "Invalid key";

		readonly object _lock = new object();
		readonly string sku = string.Empty;
		readonly int seconds;
		string typedKey = string.Empty;
		SOLNOTECTimer timer;
		volatile bool licensed;

		/// <summary>Product SKU = assembly name; the key files are evaluated again every <paramref name="seconds"/>. Starts unlicensed.</summary>
		public LicenseKey(Assembly assembly, int seconds)
		{
			this.seconds = seconds;
			try
			{
				sku = assembly.GetName().Name;
			}
			catch (Exception) { }
		}

		/// <summary>True only while a key from outside matches this processor.</summary>
		public bool isLicensed { get { return licensed; } }

		/// <summary>Evaluates the key files and starts the re-evaluation timer.</summary>
		public void setID(string id)
		{
			lock (_lock)
			{
				if (timer == null) timer = new SOLNOTECTimer(() => evaluate(), seconds, true);
			}
			evaluate();
		}

		/// <summary>A key was entered in the configuration: it is kept in memory, the state evaluated and reported even when unchanged.</summary>
		public void Changed(string key)
		{
			lock (_lock) typedKey = SOLNOTECLicenseFiles.fileKey(key);
			evaluate(true);
		}

		/// <summary>The configuration has no key: only the key files decide.</summary>
		public void ignoreLicense()
		{
			lock (_lock) typedKey = string.Empty;
			evaluate();
		}

		/// <summary>Stops the timer.</summary>
		public void Dispose()
		{
			lock (_lock)
			{
				timer?.Dispose();
				timer = null;
			}
		}

		// True only when the key is the one derived from this MAC for the product or the site SKU; never for an empty MAC.
		internal bool matches(string key, string mac)
		{
			string k = SOLNOTECLicenseFiles.fileKey(key);
			if (string.IsNullOrEmpty(mac) || k.Length == 0 || k == cInvalid) return false;
			return same(k, SOLNOTECLicenseKey.getKey(sku, mac)) | same(k, SOLNOTECLicenseKey.getKey(SOLNOTECLicensePaths.cSiteSku, mac));
		}

		static bool same(string a, string b)
		{
			return b.Length > 0 && CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(a), Encoding.ASCII.GetBytes(b));
		}

		bool ours(SkuKey e)
		{
			return e.isEntry && (e.sku == sku || e.sku == SOLNOTECLicensePaths.cSiteSku);
		}

		// Licenses only on a matching typed key or key file (Entries or Active); nothing is written; any error fails closed.
		void evaluate(bool report = false)
		{
			lock (_lock)
			{
				bool state = false;
				try
				{
					string mac = SOLNOTECLicenseKey.MAC();
					state = matches(typedKey, mac);
					foreach (string folder in new[] { cEntries, cActive })
						foreach (SkuKey e in SOLNOTECLicenseFiles.list(folder))
							if (ours(e) && matches(e.key, mac)) state = true;
				}
				catch (Exception) { state = false; }

				if (state == licensed && !report) return;
				licensed = state;
				onLicensed?.Invoke();
			}
		}
	}
}

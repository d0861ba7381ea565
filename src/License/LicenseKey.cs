using System;
using System.Security.Cryptography;
using System.Text;
using SOLNOTEC.Support;
using Crestron.SimplSharp;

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
}

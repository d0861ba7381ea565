using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using SOLNOTEC.License;
using SOLNOTEC.Support;
using Xunit;

namespace SOLNOTEC.SDK.Fenverel.LinkIT.Tests
{
    /// <summary>Points SOLNOTECFile.Root at a fresh temp folder for one test; every test class that uses Root joins the "SOLNOTECFile.Root" collection.</summary>
    public abstract class TempRoot : IDisposable
    {
        protected readonly string root = Path.Combine(Path.GetTempPath(), "solnotec-" + Guid.NewGuid().ToString("N"));
        readonly string saved = SOLNOTECFile.Root;

        protected TempRoot() { Directory.CreateDirectory(root); SOLNOTECFile.Root = root; }

        public void Dispose() { SOLNOTECFile.Root = saved; try { Directory.Delete(root, true); } catch (Exception) { } }
    }

    /// <summary>The licence only refuses here: no test may make it pass.</summary>
    [Collection("SOLNOTECFile.Root")]
    public class LicenseTests : TempRoot
    {
        const string sku = "SOLNOTEC.SDK.Fenverel.LinkIT";
        const string wrong = "0000-1111-2222-3333-4444-5555-6666";

        static LicenseKey create(List<bool> seen)
        {
            var license = new LicenseKey(typeof(LicenseKey).Assembly, 7200);
            license.setID("LinkIT");
            license.onLicensed = () => { lock (seen) seen.Add(license.isLicensed); };
            return license;
        }

        [Fact]
        public void Wrong_key_leaves_it_unlicensed()
        {
            Assert.True(wrong != SOLNOTECLicenseKey.getKey(sku, SOLNOTECLicenseKey.MAC())); // never print the expected key
            var seen = new List<bool>();
            using (LicenseKey license = create(seen))
            {
                Assert.False(license.isLicensed);
                license.Changed(wrong);
                license.Changed("not a key");
                Assert.False(license.isLicensed);
                Assert.DoesNotContain(true, seen);
            }
        }

        [Fact]
        public void IgnoreLicense_and_debug_development_force_ALL_flags_never_license()
        {
            SOLNOTECFile.WriteAtomic(@"\", "Development", "");
            SOLNOTECFile.WriteAtomic(@"\", SOLNOTECLicensePaths.cDevelopment, "");
            foreach (string folder in new[] { @"\debug", @"\force", @"\extensions" })
                foreach (string name in new[] { SOLNOTECLicensePaths.cAll, sku, "LinkIT" })
                    SOLNOTECFile.WriteAtomic(folder, name, "");
            var seen = new List<bool>();
            using (LicenseKey license = create(seen))
            {
                license.ignoreLicense();
                Assert.False(license.isLicensed);
                Assert.Empty(seen);
            }
        }

        [Fact]
        public void Empty_MAC_licenses_nothing()
        {
            using (var license = new LicenseKey(typeof(LicenseKey).Assembly, 7200))
                foreach (string s in new[] { sku, SOLNOTECLicensePaths.cSiteSku })
                {
                    Assert.False(license.matches(SOLNOTECLicenseKey.getKey(s, ""), ""));
                    Assert.False(license.matches(SOLNOTECLicenseKey.getKey(s, ""), null));
                }
        }

        [Fact]
        public void No_key_is_printed_or_written()
        {
            var output = new StringWriter();
            TextWriter savedOut = Console.Out, savedError = Console.Error;
            Console.SetOut(output);
            Console.SetError(output);
            try
            {
                SOLNOTECFile.WriteAtomic(@"\Licens\Entries", wrong + "~" + sku + "~LinkIT", "");
                var seen = new List<bool>();
                using (LicenseKey license = create(seen))
                {
                    license.Changed(wrong);
                    license.Changed("");
                    license.ignoreLicense();
                }
            }
            finally { Console.SetOut(savedOut); Console.SetError(savedError); }

            string mac = SOLNOTECLicenseKey.MAC();
            string written = string.Join("\n", Directory.GetFiles(root, "*", SearchOption.AllDirectories).Select(f => f + "\n" + File.ReadAllText(f)));
            foreach (string s in new[] { sku, SOLNOTECLicensePaths.cSiteSku })
            {
                string expected = SOLNOTECLicenseKey.getKey(s, mac);
                Assert.False(output.ToString().Contains(expected), "a key was printed");
                Assert.False(written.Contains(expected), "a key was written");
            }
        }
    }

    /// <summary>SOLNOTECFileFlag: the debug flag file under Root.</summary>
    [Collection("SOLNOTECFile.Root")]
    public class DebugFlagTests : TempRoot
    {
        [Fact]
        public void Creating_and_removing_the_flag_file_raises_onChanged()
        {
            const string name = "SOLNOTEC.SDK.Fenverel.LinkIT";
            var seen = new List<bool>();
            Func<int, List<bool>> waitFor = n => { for (int i = 0; i < 100 && seen.Count < n; i++) Thread.Sleep(50); lock (seen) return seen.ToList(); };
            using (var flag = new SOLNOTECFileFlag(@"\debug", name))
            {
                flag.onChanged = s => { lock (seen) seen.Add(s); };
                flag.Start();
                Assert.False(flag.isSet);

                SOLNOTECFile.WriteAtomic(@"\debug", name, "");
                Assert.Equal(new[] { true }, waitFor(1));
                Assert.True(flag.isSet);

                SOLNOTECFile.Delete(@"\debug", name);
                Assert.Equal(new[] { true, false }, waitFor(2));
                Assert.False(flag.isSet);
            }
        }
    }
}

/*
 * Checks that LicenseKey stays unlicensed in three cases: a malformed key, development and debug,
 * force and extensions flag files combined with ignoreLicense, and an empty or null MAC. TempRoot
 * gives each test a fresh SOLNOTECFile.Root, so the flag files land in a throwaway folder, and it
 * puts the previous root back on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SOLNOTEC.License;
using SOLNOTEC.Support;
using Xunit;

namespace SOLNOTEC.SDK.Fenverel.LinkIT.Tests
{
    /// <summary>Points SOLNOTECFile.Root at a fresh temp folder for one test; every test class that uses Root joins the "SOLNOTECFile.Root" collection.</summary>
    public abstract class TempRoot : IDisposable
    {
        protected readonly string root = Path.Combine(Path.GetTempPath(), "solnotec-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the root in force
        /// before the constructor replaces it.
        /// </summary>
        readonly string saved = SOLNOTECFile.Root;

        protected TempRoot() { Directory.CreateDirectory(root); SOLNOTECFile.Root = root; }

        /// <summary>
        /// The root is restored before the folder is deleted, and a failed delete is ignored so
        /// cleanup can't fail the test.
        /// </summary>
        public void Dispose() { SOLNOTECFile.Root = saved; try { Directory.Delete(root, true); } catch (Exception) { } }
    }

    /// <summary>The licence only refuses here: no test may make it pass.</summary>
    [Collection("SOLNOTECFile.Root")]
    public class LicenseTests : TempRoot
    {
        const string sku = "SOLNOTEC.SDK.Fenverel.LinkIT";

        static LicenseKey create(List<bool> seen)
        {
            var license = new LicenseKey(typeof(LicenseKey).Assembly, 7200);
            license.setID("LinkIT");
            // Records isLicensed each time onLicensed fires, so a test can assert that no callback
            // ever saw a licensed key.
            license.onLicensed = () => { lock (seen) seen.Add(license.isLicensed); };
            return license;
        }

        [Fact]
        public void Malformed_key_leaves_it_unlicensed()
        {
            var seen = new List<bool>();
            using (LicenseKey license = create(seen))
            {
                license.Changed("not a key");
                Assert.False(license.isLicensed);
                Assert.DoesNotContain(true, seen);
            }
        }

        [Fact]
        public void IgnoreLicense_and_debug_development_force_ALL_flags_never_license()
        {
            // Besides the two development files, writes nine empty flag files: cAll, the full SKU
            // and the short ID, in each of the debug, force and extensions folders.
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
                // Empty rather than merely free of true: here ignoreLicense must not fire
                // onLicensed at all.
                Assert.Empty(seen);
            }
        }

        [Fact]
        public void Empty_MAC_licenses_nothing()
        {
            using (var license = new LicenseKey(typeof(LicenseKey).Assembly, 7200))
                foreach (string s in new[] { sku, SOLNOTECLicensePaths.cSiteSku })
                {
                    // An empty MAC and a null MAC are both refused, for the product SKU and for
                    // the site SKU.
                    Assert.False(license.matches(SOLNOTECLicenseKey.getKey(s, ""), ""));
                    Assert.False(license.matches(SOLNOTECLicenseKey.getKey(s, ""), null));
                }
        }
    }
}

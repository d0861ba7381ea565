/*
 * Path, file-name and marker constants under the controller's SOLNOTEC data folder, plus a record
 * that groups a SKU with its key, id, version and entry flag.
 */
namespace SOLNOTEC.License
{
    public static class SOLNOTECLicensePaths
    {
        public const string cRoot = "/user/Data/ThirdParty/SOLNOTEC";
        /// <summary>
        /// These three paths repeat cRoot as literals, so changing cRoot does not move them.
        /// </summary>
        public const string cExtensions = "/user/Data/ThirdParty/SOLNOTEC/extensions";
        public const string cForce = "/user/Data/ThirdParty/SOLNOTEC/force";
        public const string cDebug = "/user/Data/ThirdParty/SOLNOTEC/debug";
        public const string cDevelopment = "SOLNOTEC.Development.flag";
        public const string cSiteSku = "SOLNOTEC.SOLNOTEC.Site";
        public const string cAll = "ALL";
        public const char cSep = '~';
        public const string cBadKey = "INVALID";
    }

    public struct SkuKey
    {
        public string sku;
        public string key;
        public string id;
        public string version;
        public bool isEntry;
    }
}

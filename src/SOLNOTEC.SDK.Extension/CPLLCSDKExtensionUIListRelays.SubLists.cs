namespace SOLNOTEC.SDK.Extension
{
	public partial class CPLLCSDKExtensionUIListRelays
	{
        private sealed partial class SubLists
        {
            /// <summary>Current number of sub-items (subRelays is never trimmed, names is).</summary>
            public int itemCount() => names.Count;
        }
	}
}

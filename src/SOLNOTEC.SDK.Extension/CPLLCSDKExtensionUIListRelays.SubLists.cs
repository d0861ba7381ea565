namespace SOLNOTEC.SDK.Extension
{
	public partial class CPLLCSDKExtensionUIListRelays
	{
        private sealed partial class SubLists
        {
            /// <summary>Current number of sub-items (subRelays is never trimmed, changed is).</summary>
            public int itemCount() => changed.Count;
        }
	}
}

/*
 * Yields a text list's parts in order: the header, previous and next when they are present, then
 * every row.
 */
using System.Collections.Generic;

namespace SOLNOTEC.SDK.Extension
{
    public partial class CPLLCSDKExtensionUITextList : CPLLCSDKExtensionUIBase
    {

        #region UI Pages

        /// <summary>
        /// Evaluated afresh on each enumeration, so null parts are skipped and Rows is read at that
        /// moment.
        /// </summary>
        public IEnumerable<CPLLCSDKExtensionUIBase> Pages
        {
            get
            {
                if (Header != null)
                    yield return Header;

                if (Previous != null)
                    yield return Previous;

                if (Next != null)
                    yield return Next;

                foreach (var r in Rows)
                    yield return r;

            }
        }
        #endregion
    }
}

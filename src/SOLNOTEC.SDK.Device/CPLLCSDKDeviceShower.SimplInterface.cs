/*
 * Yields the shower's UI buttons as one lazily built sequence: stop, then start, then each preset
 * in list order.
 */
using System;
using System.Collections.Generic;

using SOLNOTEC.Support;
using SOLNOTEC.SDK.Extension;

using SDK = Crestron.SimplSharp;


namespace SOLNOTEC.SDK.Device
{
    public partial class CPLLCSDKDeviceShower : ICPLLCDevice, ICPLLCDeviceExtension, System.IDisposable
    {
        #region Public properties to SIMPL Interface

        public IEnumerable<CPLLCSDKExtensionUIButton> Buttons
        {
            get
            {
                // Stop comes before start here, unlike the private _buttons order.
                yield return _btnStop;
                yield return _btnStart;

                foreach (var b in _btnPresets)
                    yield return b;
            }
        }


        #endregion
    }
}

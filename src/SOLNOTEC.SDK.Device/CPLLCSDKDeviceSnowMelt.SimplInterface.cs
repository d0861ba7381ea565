/*
 * Publishes the snow melt device's UI buttons to the SIMPL side as a lazily built sequence holding
 * the start button and the stop button.
 */
using System;
using System.Collections.Generic;

using SOLNOTEC.Support;
using SOLNOTEC.SDK.Extension;

using SDK = Crestron.SimplSharp;


namespace SOLNOTEC.SDK.Device
{
    public partial class CPLLCSDKDeviceSnowMelt : ICPLLCDevice, ICPLLCDeviceExtension, System.IDisposable
    {
        #region Public properties to SIMPL Interface

        public IEnumerable<CPLLCSDKExtensionUIButton> Buttons
        {
            get
            {
                // Start is always yielded before Stop, so a caller that indexes the sequence finds
                // Start at position 0 and Stop at 1.
                yield return UIButtonStart;
                yield return UIButtonStop;

            }
        }


        #endregion
    }
}

/*
 * Exposes the mount's stop, home, preset save and preset recall buttons and its elevation and
 * azimuth sliders as sequences for the SIMPL side. Controls the device lacks are null and are
 * skipped, so each sequence holds only controls that exist.
 */
using System;
using System.Collections.Generic;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.Events;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SDK = Crestron.SimplSharp;

using SOLNOTEC.Support;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.SDK.Platform.Interfaces;
using SOLNOTEC.SDK.Definitions;

namespace SOLNOTEC.SDK.Device
{
    public partial class CPLLCSDKDeviceMount : ICPLLCDevice, ICPLLCDeviceExtension, System.IDisposable
    {
        #region Public properties to SIMPL Interface

        /// <summary>
        /// Order is stop, home, every save button, then every recall button, with each preset kind
        /// in preset-number order. This is unlike allButtons, which puts recall before save.
        /// </summary>
        public IEnumerable<CPLLCSDKExtensionUIButton> Buttons
        {
            get
            {
                if (hMoveStop != null)
                    yield return hMoveStop;

                if (hMoveHome != null)
                    yield return hMoveHome;

                foreach (var b in hButtonPresetSave)
                    yield return b;

                foreach (var q in hButtonPresetMove)
                    yield return q;

            }
        }
        /// <summary>
        /// Elevation first, then azimuth. Both are absent together when the device has no position
        /// support, so this can be empty.
        /// </summary>
        public IEnumerable<CPLLCSDKExtensionUISlider<long>> Sliders
        {
            get
            {
                if (hSliderElevation != null)
                    yield return hSliderElevation;

                if (hSliderAzimuth != null)
                    yield return hSliderAzimuth;

            }
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.Events;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SDK = Crestron.SimplSharp;

using SOLNOTEC.Support;
using SOLNOTEC.SDK.Manager;
using SOLNOTEC.SDK.Helper;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.SDK.Platform.Interfaces;
using SOLNOTEC.SDK.Definitions;

namespace SOLNOTEC.SDK.Device
{
    public partial class CPLLCSDKDeviceMount : ICPLLCDevice, ICPLLCDeviceExtension, System.IDisposable
    {
        #region Public properties to SIMPL Interface

        public IEnumerable<CPLLCSDKExtensionUIButton> Buttons
        {
            get
            {
                if (PrimaryButton != null)
                    yield return PrimaryButton;

                if (SecondaryButton != null)
                    yield return SecondaryButton;

                foreach (var b in ExtraButtons)
                    yield return b;

                foreach (var q in PresetButtons)
                    yield return q;

            }
        }
        public IEnumerable<CPLLCSDKExtensionUISlider<long>> Sliders
        {
            get
            {
                if (PrimarySlider != null)
                    yield return PrimarySlider;

                if (SecondarySlider != null)
                    yield return SecondarySlider;

            }
        }

        #endregion
    }
}

using System.Collections.Generic;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;
using MP = MProp.SOLNOTECMarshalProperties;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Device list button control with interlock behavior exposed to SIMPL.
    /// Only one button per list can be active.
    /// </summary>
    public class CPLLCSDKDeviceListInterlock : CPLLCSDKDeviceButtonList
    {
        /// <summary>
        /// Initializes a new CPLLCSDKDeviceListInterlock instance.
        /// </summary>
        /// <param name="owner">Parent ICPLLCOwner object.</param>
        /// <param name="device">SOLNOTEC list buttons device.</param>
        /// <param name="item">List item identifier.</param>
        /// <param name="number">Number of buttons in list.</param>
        public CPLLCSDKDeviceListInterlock(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10) : 
            base(owner, device, item, number)
        {
        }

        /// <summary>
        /// Factory method to create list UI extension with interlock behavior.
        /// </summary>
        /// <param name="item">List item identifier.</param>
        /// <param name="number">Number of buttons.</param>
        /// <returns>CPLLCSDKExtensionUIListInterlock instance.</returns>
        protected override CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            onConsole?.Invoke(string.Format(MP.ListInterlockCreated, getDevice().Name, item, number));
            return new CPLLCSDKExtensionUIListInterlock(uiOwner(), deviceSettings().coverType, 100, item, number);
        }

        /// <summary>
        /// Gets the currently active button in the list.
        /// </summary>
        public string Current
        {
            get
            {
                return (_list as CPLLCSDKExtensionUIListInterlock)?.Current ?? string.Empty;
            }
        }

        /// <summary>
        /// Sets the list mode.
        /// </summary>
        /// <param name="mode">Mode identifier.</param>
        public void setMode(string mode)
        {
            onConsole?.Invoke(MP.SetModeOnListInterlock + getDevice().Name + MP.ListInterlockModeColon + mode);
            (_list as CPLLCSDKExtensionUIListInterlock)?.setMode(mode);
        }
    }
}

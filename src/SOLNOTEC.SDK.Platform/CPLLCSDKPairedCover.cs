/*
 * Wraps a three-state device (open, stop, close) as a shade or curtain tile. The constructor sets
 * the shade labels and icons and switches to curtain title and icons when the device is a curtain
 * cover. Stop is offered only if the device has a stop. A CPLLCSDKDeviceTriState receives the
 * configuration callback and later drives actions, events, updates and the UI. Labels come from
 * the fully qualified SOLNOTEC.Definitions.SOLNOTECDefinitionString. The step id check uses the
 * SOLNOTECDefinitionString brought in by the SOLNOTEC.SDK.Definitions using.
 */
using System.Collections.Generic;

using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;

using SOLNOTEC.BaseClass;
using SOLNOTEC.Helpers;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Definitions;

namespace SOLNOTEC.SDK.Platform
{
	public class CPLLCSDKPairedCover : CPLLCSDKPlatformExtension
	{
		/// <summary>
		/// Current device. updateDevice replaces it, and the polling check in
		/// ApplyConfigurationItems reads it.
		/// </summary>
		private SOLNOTECTriStateDevice _device;
		private CPLLCSDKDeviceTriState _devSDK;

		public CPLLCSDKPairedCover(CPLLCSDKPlatform owner, SOLNOTECTriStateDevice device, bool testing = false) : base(owner, device.ID)
		{
			Device = device;
			_device = device;
			Base = this;
			Entity = this;
			_module = $"[{GetType().Name}]";
			isTesting = testing;

			Settings.isTesting = testing;
			UxCategory = DeviceUxCategory.Shade;
			Settings.ui = "cover";
			Settings.hasAuto = true;
			Settings.coverType = SOLNOTECUicoverType.cover.ToStringValue();
			Settings.uiTitle = "Shade";

			Settings.iconClose = SOLNOTECUiIcon.shade_close.ToStringValue();
			// The namespace is written out because the SOLNOTEC.SDK.Definitions import brings in a
			// second SOLNOTECDefinitionString.
			Settings.textClose = SOLNOTEC.Definitions.SOLNOTECDefinitionString.coverTextClose;
			Settings.uiClose = SOLNOTEC.Definitions.SOLNOTECDefinitionString.uiClose;
			Settings.uiCloseFeedback = SOLNOTEC.Definitions.SOLNOTECDefinitionString.uiCloseFeedback;
			Settings.uiClosing = SOLNOTEC.Definitions.SOLNOTECDefinitionString.uiClosing;
			Settings.hasClose = true;
			Settings.iconStop = SOLNOTECUiIcon.shade_stop.ToStringValue();
			Settings.textStop = SOLNOTEC.Definitions.SOLNOTECDefinitionString.coverTextStop;
			Settings.uiStop = SOLNOTEC.Definitions.SOLNOTECDefinitionString.uiStop;

			Settings.uiOpening = SOLNOTEC.Definitions.SOLNOTECDefinitionString.uiOpening;
			Settings.iconOpen = SOLNOTECUiIcon.shade_open.ToStringValue();
			Settings.textOpen = SOLNOTEC.Definitions.SOLNOTECDefinitionString.coverTextOpen;
			Settings.uiOpen = SOLNOTEC.Definitions.SOLNOTECDefinitionString.uiOpen;
			Settings.uiOpenFeedback = SOLNOTEC.Definitions.SOLNOTECDefinitionString.uiOpenFeedback;
			Settings.hasOpen = true;

			// The as-cast yields null for a tri-state device that is not a SOLNOTECCoverDevice.
			// The comparison is then false and the shade title and icons stay.
			if ((device as SOLNOTECCoverDevice)?.Category == SOLNOTECCoverCat.curtain)
			{
				Settings.coverType = SOLNOTECUicoverType.curtain.ToStringValue();
				Settings.uiTitle = "Curtain";

				// Only the two icons change for a curtain; the open and close texts stay the cover
				// strings.
				Settings.iconClose = SOLNOTECUiIcon.curtain_close.ToStringValue();
				Settings.iconOpen = SOLNOTECUiIcon.curtain_open.ToStringValue();
			}

			Settings.uiAutoMinutes = SOLNOTEC.Definitions.SOLNOTECDefinitionString.autoMins;
			Settings.uiAutoSeconds = SOLNOTEC.Definitions.SOLNOTECDefinitionString.autoSecs;

			// Configurations
			Settings.promptFields = true;
			Settings.promptAuto = true;
			Settings.promptAutoSeconds = true;
			// The stop prompt follows the device: it is shown only when hasStop is true.
			Settings.promptStop = device.hasStop;
			Settings.promptIcons = true;
			// The auto default is "30", while the button, relay and fan wrappers use "3".
			Settings.defAuto = "30";
			_devSDK = new CPLLCSDKDeviceTriState(Base, _device);
			_devSDK.establishAttributes(ApplyConfigurationItems);
			_devSDK.establishProperties();
		}

		public override string ToString()
		{
			return $"{{Paired}} {_device.Name}";
		}

		public override void updateDevice(SOLNOTECBaseDevice device)
		{
			onConsole?.Invoke($"[{_module}] updateDevice({_device.Name}, polling)");
			// Only this wrapper's reference is replaced; _devSDK is not handed the new object
			// here.
			_device = (SOLNOTECTriStateDevice)device;
		}

		public override void Link()
		{
			onConsole?.Invoke($"[{_module}] Link({_device.Name}, isTesting={isTesting})");
			_name = _device.Name;
			_devSDK.onConsole = toConsole;
			_devSDK.onException = onException;
			_devSDK.Link();
		}

		protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
		{
			onConsole?.Invoke($"[{_module}] ApplyConfigurationItems({_device.Name}, {action}, {stepId})");
			// The platform step returns null and skips both the base handling and the setup.
			if (stepId == SOLNOTECDefinitionString.platformConfigurationStepId)
			{
				return null;
			}

			base.ApplyConfigurationItems(action, stepId, values);

			// Setup runs only when eDict is empty after the base pass. Unlike the relay and fan
			// wrappers, no update call is made before the definition-changed event.
			if (eDict.Count == 0)
			{
				_devSDK.RetrieveAttributes();
				_devSDK.establishActions();
				_devSDK.establishEvents();
				_devSDK.handleInitialization();

				RaiseDefinitionChangedEvent();
				onEnd();
				if (_device.hasPolling)
				{
					_device.pollingUpdate();
				}
			}

			return handleApplyConfigurationItemsReturn();
		}

		/// <summary>
		/// Host-requested refresh, forwarded to the tri-state helper.
		/// </summary>
		public override void Update()
		{
			_devSDK.update();
		}

		public override void onInitialize()
		{
			_devSDK.updateUIInitialize();
		}

		public override void onUpdate()
		{
			_devSDK.updateUI();
		}
	}
}

/*
 * Wraps a fan device as a fan tile that turns on and off. The constructor sets the fan icons and
 * captions and enables auto, click, PIN and tile-only prompts. The polling prompt is shown only
 * when the fan supports polling. It then builds a CPLLCSDKDeviceFan that calls back into
 * ApplyConfigurationItems. Link, the configuration setup chain, Update and the UI hooks all
 * forward to that helper, and polling starts after setup when available.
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
	public class CPLLCSDKPairedFan : CPLLCSDKPlatformExtension
	{
		/// <summary>
		/// Current fan. The constructor reads its hasPolling for the prompt, and updateDevice
		/// replaces it.
		/// </summary>
		private SOLNOTECFanDevice _device;
		private CPLLCSDKDeviceFan _devSDK;

		public CPLLCSDKPairedFan(CPLLCSDKPlatform owner, SOLNOTECFanDevice device, bool testing = false) : base(owner, device.ID)
		{
			Device = device;
			_device = device;
			Base = this;
			Entity = this;
			_module = $"[{GetType().Name}]";
			isTesting = testing;

			Settings.isTesting = testing;
			UxCategory = DeviceUxCategory.Fan;
			Settings.ui = "fan";
			Settings.coverType = SOLNOTECUicoverType.fan.ToStringValue();
			Settings.uiTitle = "Fan";
			Settings.isDevice = true;

			Settings.iconClose = SOLNOTECUiIcon.fan_close.ToStringValue();
			// The off side uses the cover close text and the fanOff captions, while the on side
			// uses the fanOn captions.
			Settings.textClose = SOLNOTEC.Definitions.SOLNOTECDefinitionString.coverTextClose;
			Settings.uiClose = SOLNOTEC.Definitions.SOLNOTECDefinitionString.fanOff;
			Settings.uiCloseFeedback = SOLNOTEC.Definitions.SOLNOTECDefinitionString.fanOff;
			Settings.hasClose = true;

			Settings.iconOpen = SOLNOTECUiIcon.fan_open.ToStringValue();
			// textOpen is the literal "3", not a caption from the definitions.
			Settings.textOpen = "3";
			Settings.uiOpen = SOLNOTEC.Definitions.SOLNOTECDefinitionString.fanOn;
			Settings.uiOpenFeedback = SOLNOTEC.Definitions.SOLNOTECDefinitionString.fanOn;
			Settings.hasOpen = true;

			// Configurations
			Settings.promptScreen = true;
			Settings.promptClick = true;
			Settings.promptFields = false;
			Settings.promptPin = true;
			Settings.promptAuto = true;
			Settings.promptFeedback = false;
			Settings.promptTileOnly = true;
			// The polling prompt tracks the device, so a fan without polling never offers it.
			Settings.promptPolling = _device.hasPolling;
			Settings.promptIcons = false;
			Settings.defClick = true;
			Settings.defFeedback = false;
			Settings.defHome = false;
			Settings.defRoom = true;
			Settings.defTileOnly = false;
			Settings.defAuto = "3";

			// Both feedback overrides are off, and the state is not saved (useSaveState is false).
			Settings.useOnlyFeedback = false;
			Settings.forceFeedback = false;
			Settings.hasActions = true;
			Settings.hasEvents = true;
			Settings.useSaveState = false;

			Settings.hasAuto = true;

			_devSDK = new CPLLCSDKDeviceFan(Base, _device);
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
			// Only this wrapper's reference changes; _devSDK is not handed the new object here.
			_device = (SOLNOTECFanDevice)device;
		}

		public override void Link()
		{
			onConsole?.Invoke($"[{_module}] Link({_device.Name}, isTesting={isTesting})");
			_name = _device.Name;
			// The handlers are attached before _devSDK.Link so linking output is routed through
			// this object.
			_devSDK.onConsole = toConsole;
			_devSDK.onException = onException;
			_devSDK.Link();
		}

		protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
		{
			onConsole?.Invoke($"[{_module}] ApplyConfigurationItems({_device.Name}, {action}, {stepId})");
			// The platform step returns null without base processing.
			if (stepId == SOLNOTECDefinitionString.platformConfigurationStepId)
			{
				return null;
			}

			base.ApplyConfigurationItems(action, stepId, values);

			// Setup runs only when eDict is empty. Polling starts after the definition-changed
			// event and onEnd.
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

		public override void Update()
		{
			// Host refresh, forwarded to the fan helper's update.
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

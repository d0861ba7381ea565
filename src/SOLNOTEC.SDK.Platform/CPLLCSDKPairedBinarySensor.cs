/*
 * Presents a relay device as a binary On/Off sensor tile. The constructor fills Settings with
 * sensor defaults and lets the optional textOn and textOff labels replace the On and Off captions.
 * It then builds a CPLLCSDKDeviceRelay over this object and the relay, passing
 * ApplyConfigurationItems as the callback for configuration steps. Link wires logging into that
 * helper, a finished configuration runs its setup chain, and Update, onInitialize and onUpdate
 * forward to it.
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
	public class CPLLCSDKPairedBinarySensor : CPLLCSDKPlatformExtension
	{
		/// <summary>
		/// Current relay. updateDevice replaces it, and the log lines and the polling check read
		/// it.
		/// </summary>
		private SOLNOTECRelayDevice _device;
		private CPLLCSDKDeviceRelay _devSDK;

		public CPLLCSDKPairedBinarySensor(CPLLCSDKPlatform owner, SOLNOTECRelayDevice device, bool testing = false, string textOn = null, string textOff = null) : base(owner, device.ID)
		{
			Device = device;
			_device = device;
			Base = this;
			Entity = this;
			_module = $"[{GetType().Name}]";
			isTesting = testing;

			Settings.isTesting = testing;
			UxCategory = DeviceUxCategory.Sensor;
			Settings.ui = "binary";
			Settings.hasAuto = false;
			Settings.hasActions = false;
			Settings.hasFeedbackActions = false;
			Settings.eatClick = true;
			Settings.coverType = "Binary";
			Settings.uiTitle = "Touch to Activate";

			Settings.iconClose = SOLNOTECDefinitionIcon.Info.ToStringValue();
			Settings.textClose = "On";
			Settings.uiClose = "On";
			Settings.uiCloseFeedback = "On";
			Settings.hasClose = true;

			Settings.iconOpen = SOLNOTECDefinitionIcon.Glyph.ToStringValue();
			Settings.textOpen = "Off";
			Settings.uiOpen = "Off";
			Settings.uiOpenFeedback = "Off";
			Settings.hasOpen = true;

			// The On label goes into the Close fields and the Off label into the Open fields. With
			// textOn = "Armed", textClose, uiClose and uiCloseFeedback all become "Armed". A null
			// or empty textOn keeps "On".
			if (!string.IsNullOrEmpty(textOn))
			{
				Settings.textClose = textOn;
				Settings.uiClose = textOn;
				Settings.uiCloseFeedback = textOn;
			}

			if (!string.IsNullOrEmpty(textOff))
			{
				Settings.textOpen = textOff;
				Settings.uiOpen = textOff;
				Settings.uiOpenFeedback = textOff;
			}

			// Configurations
			Settings.promptScreen = true;
			Settings.promptClick = false;
			Settings.promptFields = true;
			Settings.promptPin = false;
			Settings.promptAuto = false;
			Settings.promptAutoSeconds = false;
			Settings.promptFeedback = false;
			Settings.promptTileOnly = false;
			Settings.promptPolling = false;
			Settings.promptIcons = true;
			Settings.defClick = false;
			Settings.defFeedback = false;
			Settings.defHome = false;
			Settings.defRoom = true;
			Settings.defTileOnly = true;
			Settings.defAuto = "3";
			// Every Settings value is assigned before the helper is built, and establishAttributes
			// receives ApplyConfigurationItems so configuration steps come back to this class.
			_devSDK = new CPLLCSDKDeviceRelay(Base, _device);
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
			_device = (SOLNOTECRelayDevice)device;
		}

		public override void Link()
		{
			onConsole?.Invoke($"[{_module}] Link({_device.Name}, isTesting={isTesting})");
			_name = _device.Name;
			// The callbacks are set before _devSDK.Link, so any output raised while linking
			// reaches this object's handlers.
			_devSDK.onConsole = toConsole;
			_devSDK.onException = onException;
			_devSDK.Link();
		}

		protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
		{
			onConsole?.Invoke($"[{_module}] ApplyConfigurationItems({_device.Name}, {action}, {stepId})");
			// The platform-level step returns null at once and skips both the base handling and
			// the setup chain.
			if (stepId == SOLNOTECDefinitionString.platformConfigurationStepId)
			{
				return null;
			}

			base.ApplyConfigurationItems(action, stepId, values);

			// Setup runs only when eDict is empty after the base pass. Otherwise the method goes
			// straight to the shared return.
			if (eDict.Count == 0)
			{
				_devSDK.RetrieveAttributes();
				_devSDK.establishActions();
				_devSDK.establishEvents();
				_devSDK.handleInitialization();
				_devSDK.update();

				// This is raised after actions, events and the first update are in place. Polling
				// starts last, and only for relays that have it.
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

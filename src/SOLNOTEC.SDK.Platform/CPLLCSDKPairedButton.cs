/*
 * Wraps a button device as a sensor tile that can be clicked and that raises an event when
 * triggered. The constructor sets button defaults, keeps any coverType that is already present,
 * and builds a CPLLCSDKDeviceButton that calls back into ApplyConfigurationItems. Trigger and the
 * UI hooks forward to that helper. A finished configuration sets up actions and events, but unlike
 * the relay wrapper it runs no update step.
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
	public class CPLLCSDKPairedButton : CPLLCSDKPlatformExtension
	{
		/// <summary>
		/// Current button. updateDevice swaps it, and the name in logs and the polling check come
		/// from it.
		/// </summary>
		private SOLNOTECButtonDevice _device;
		private CPLLCSDKDeviceButton _devSDK;

		public CPLLCSDKPairedButton(CPLLCSDKPlatform owner, SOLNOTECButtonDevice device, bool testing = false) : base(owner, device.ID)
		{
			Device = device;
			_device = device;
			Base = this;
			Entity = this;
			_module = $"[{GetType().Name}]";
			isTesting = testing;

			Settings.isTesting = testing;
			UxCategory = DeviceUxCategory.Sensor;
			Settings.ui = "button";
			Settings.isDevice = true;
			// A non-empty coverType survives; null or "" becomes "Button". textClose then copies
			// whichever value results.
			Settings.coverType = string.IsNullOrEmpty(Settings.coverType) ? "Button" : Settings.coverType;
			Settings.textClose = Settings.coverType;

			// Configurations
			Settings.promptScreen = true;
			Settings.promptClick = false;
			Settings.promptFields = false;
			Settings.promptPin = false;
			Settings.promptAuto = false;
			Settings.promptFeedback = false;
			Settings.promptTileOnly = false;
			Settings.promptPolling = false;
			Settings.promptIcons = false;
			Settings.defClick = true;
			Settings.defFeedback = false;
			Settings.defHome = false;
			Settings.defRoom = true;
			Settings.defTileOnly = true;
			Settings.defAuto = "3";

			Settings.hasActions = true;
			Settings.hasEvents = true;
			Settings.hasClick = true;
			Settings.hasTileOnly = true;
			Settings.hasPin = false;
			// The helper is created only after every flag above is set.
			_devSDK = new CPLLCSDKDeviceButton(Base, _device);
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
			_device = (SOLNOTECButtonDevice)device;
		}

		public override void Link()
		{
			onConsole?.Invoke($"[{_module}] Link({_device.Name}, isTesting={isTesting})");
			_name = _device.Name;
			_devSDK.onConsole = toConsole;
			_devSDK.onException = onException;
			_devSDK.Link();
		}

		public override void Trigger(string user)
		{
			onConsole?.Invoke($"[{_module}] Trigger({_device.Name}) by {user}");
			// The user name only reaches the log; triggerEvent receives no arguments.
			_devSDK.triggerEvent();
		}

		protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
		{
			onConsole?.Invoke($"[{_module}] ApplyConfigurationItems({_device.Name}, {action}, {stepId})");
			// The platform step returns null without running the base handler.
			if (stepId == SOLNOTECDefinitionString.platformConfigurationStepId)
			{
				return null;
			}

			base.ApplyConfigurationItems(action, stepId, values);

			// Actions, events and initialization are set up only when eDict is empty after the
			// base pass. There is no update call between initialization and the definition-changed
			// event.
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

/*
 * Exposes a list-of-buttons device, shown as scenes, as a tile with numbered buttons. A
 * CPLLCSDKDeviceButtonList holds the item label, the button count, optional parameters and an
 * example. Presses flow both ways. A press from the UI reaches onButtonPressed, which passes the
 * index and that button's values to the device. press(index) sends a press into the helper. Link
 * must run before UI presses are delivered, because it is where onButtonPressed is attached.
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
	public class CPLLCSDKPairedButtonList : CPLLCSDKPlatformExtension
	{
		private SOLNOTECListButtonsDevice _device;
		private CPLLCSDKDeviceButtonList _devSDK;

		/// <summary>
		/// Short form that chains with item "Button", no parameters, no example and 10 buttons.
		/// </summary>
		public CPLLCSDKPairedButtonList(CPLLCSDKPlatform owner, SOLNOTECListButtonsDevice device, bool testing = false) : this(owner, device, "Button", null, null, 10, testing)
		{

		}

		public CPLLCSDKPairedButtonList(CPLLCSDKPlatform owner, SOLNOTECListButtonsDevice device, string item, string[] parameters = null, string example = null, int number = 10, bool testing = false) : base(owner, device.ID)
		{
			Device = device;
			_device = device;
			Base = this;
			Entity = this;
			_module = $"[{GetType().Name}]";
			isTesting = testing;

			Settings.isTesting = testing;
			// The category is Other rather than Sensor, and the saved state is kept
			// (useSaveState).
			UxCategory = DeviceUxCategory.Other;
			Settings.ui = "buttons";
			Settings.coverType = $"Buttons";
			Settings.uiTitle = "Scenes";

			Settings.iconClose = SOLNOTECDefinitionIcon.Glyph.ToStringValue();
			Settings.isDevice = true;
			Settings.useSaveState = true;

			// Configurations
			Settings.promptScreen = true;
			Settings.promptClick = false;
			Settings.promptFields = false;
			Settings.promptPin = true;
			Settings.promptAuto = false;
			Settings.promptFeedback = false;
			Settings.promptTileOnly = false;
			Settings.promptPolling = false;
			Settings.promptIcons = true;
			Settings.defClick = false;
			Settings.defFeedback = false;
			Settings.defHome = false;
			Settings.defRoom = true;
			Settings.defTileOnly = false;

			Settings.hasActions = true;
			Settings.hasEvents = true;
			// The item label and count are fixed here. For example, the short constructor yields
			// item "Button" with number 10.
			_devSDK = new CPLLCSDKDeviceButtonList(Base, _device, item, number);
			// Null parameters or a null example leave the helper's own values in place; only
			// non-null arguments override them.
			if (parameters != null)
			{
				_devSDK.Parameters = parameters;
			}
			if (example != null)
			{
				_devSDK.Example = example;
			}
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
			// Only the local reference changes. onButtonPressed then sends presses to the new
			// device.
			_device = (SOLNOTECListButtonsDevice)device;
		}

		public override void Link()
		{
			onConsole?.Invoke($"[{_module}] Link({_device.Name}, isTesting={isTesting})");
			_name = _device.Name;
			_devSDK.onConsole = toConsole;
			_devSDK.onException = onException;
			// This is the only place the press callback is attached, so UI presses reach the
			// device only after Link.
			_devSDK.onButtonPressed = onButtonPressed;
			_devSDK.Link();
		}

		private void onButtonPressed(int index)
		{
			onConsole?.Invoke($"[{_module}] {_device.Name} onButtonPressed({index})");
			// The index is used twice: once to fetch that button's values from the helper, and
			// once as the button passed to the device. For example, index 2 calls getValues(2) and
			// then setPress(2, those values).
			_device.setPress(index, _devSDK.getValues(index));
		}

		public void press(int index)
		{
			onConsole?.Invoke($"[{_module}] {_device.Name}: press({index})");
			// Inbound path: the press goes to the helper, not straight to the device.
			_devSDK.press(index);
		}

		protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
		{
			onConsole?.Invoke($"[{_module}] ApplyConfigurationItems({_device.Name}, {action}, {stepId})");
			if (stepId == SOLNOTECDefinitionString.platformConfigurationStepId)
			{
				return null;
			}

			base.ApplyConfigurationItems(action, stepId, values);

			// Setup runs when eDict is empty. This wrapper starts no polling and runs no update.
			if (eDict.Count == 0)
			{
				_devSDK.RetrieveAttributes();
				_devSDK.establishActions();
				_devSDK.establishEvents();
				_devSDK.handleInitialization();

				RaiseDefinitionChangedEvent();
				onEnd();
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

/*
 * Connects a garage door or awning cover to the platform without a tile UI. The category comes
 * from the cover's Category, the UI is turned off, and the property UI is removed. A
 * CPLLCSDKDeviceCover handles attributes, actions and events. Multi-state support follows the
 * device's hasTransition. After configuration, and on Update and onUpdate, the helper's Update is
 * called. There is no UI initialisation hook.
 */
using System.Collections.Generic;

using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Definitions;

namespace SOLNOTEC.SDK.Platform
{
	public class CPLLCSDKPairedEntry : CPLLCSDKPlatformExtension
	{
		private SOLNOTECCoverDevice _device;
		private CPLLCSDKDeviceCover _devSDK;

		public CPLLCSDKPairedEntry(CPLLCSDKPlatform owner, SOLNOTECCoverDevice device, bool testing = false) : base(owner, device.ID)
		{
			Device = device;
			_device = device;
			Base = this;
			Entity = this;
			_module = $"[{GetType().Name}]";
			isTesting = testing;

			Settings.isTesting = testing;
			// Any category other than garagedoor maps to Awning.
			UxCategory = device.Category == SOLNOTECCoverCat.garagedoor ? DeviceUxCategory.GarageDoor : DeviceUxCategory.Awning;

			// No UI
			Settings.hasUi = false;

			Settings.isDevice = true;
			Settings.useSaveState = false;
			Settings.hasActions = true;
			Settings.hasEvents = true;
			// Multi-state follows the device: a cover without transitions is set up with
			// hasMultiState false.
			Settings.hasMultiState = device.hasTransition;
			// Called after the flags above and before the helper is created.
			removePropertiesUI();

			_devSDK = new CPLLCSDKDeviceCover(Base, _device);
			_devSDK.establishAttributes(ApplyConfigurationItems);
			_devSDK.establishProperties();
		}

		public override string ToString()
		{
			// _module already carries brackets, so the output reads like "[[CPLLCSDKPairedEntry]]
			// :: name [garagedoor]".
			return $"[{_module}] :: {_device.Name} [{_device.Category}]";
		}

		public override void updateDevice(SOLNOTECBaseDevice device)
		{
			onConsole?.Invoke($"[{_module}] updateDevice({_device.Name}, polling)");
			// Only the local reference changes; _devSDK is not handed the new object here.
			_device = (SOLNOTECCoverDevice)device;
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
			// The platform step returns null, skipping both the base handling and setup.
			if (stepId == SOLNOTECDefinitionString.platformConfigurationStepId)
			{
				return null;
			}

			base.ApplyConfigurationItems(action, stepId, values);

			if (eDict.Count == 0)
			{
				_devSDK.RetrieveAttributes();
				_devSDK.establishActions();
				_devSDK.establishEvents();
				_devSDK.handleInitialization();

				RaiseDefinitionChangedEvent();
				onEnd();
				// Update runs after onEnd here. The tile wrappers call update before the
				// definition-changed event instead.
				_devSDK.Update();
				if (_device.hasPolling)
				{
					_device.pollingUpdate();
				}
			}

			return handleApplyConfigurationItemsReturn();
		}

		public override void Update()
		{
			_devSDK.Update();
		}

		/// <summary>
		/// With no UI, the UI refresh hook does the same device Update as Update().
		/// </summary>
		public override void onUpdate()
		{
			_devSDK.Update();
		}
	}
}

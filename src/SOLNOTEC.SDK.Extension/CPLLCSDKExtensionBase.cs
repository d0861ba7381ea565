using System;
using System.Collections.Generic;
using System.Linq;

using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.SimplSharp;

using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// The per-device extension entity: its Configuration, entity registries, standard prompts and UI properties,
	/// polling, and the licence, testing and enable flags. For a paired device only the platform writes isLicensed.
	/// </summary>
	public class CPLLCSDKExtensionBase : ReflectedAttributeDriverEntity, ICPLLCOwner
	{
		#region private properties

		private const string keyPrefix = "std_";

		// The standard UI properties: each family of adapters writes its own names.
		private static readonly string[] namesUI = { "p_statusUI", "p_statusTrouble", "uiMain", "uiMainHiddenValue", "UI", "Icon" };

		private static readonly string[] namesMain = { "p_statusIcon", "p_statusAlarm", "p_statusOutput", "p_statusMedium", "uiImage", "uiName", "uiMainValue", "LastIcon", "UITitle", "Last", "LastUI" };

		private readonly SOLNOTECPolling polling;

		private bool uiPrompts;

		private bool prompted;

		private bool uiRemoved;

		#endregion

		#region public and protected properties

		/// <summary>The settings shared with the adapters.</summary>
		public CPLLCSDKDeviceSettings Settings { get; }

		/// <summary>The configuration items and saved values of this device.</summary>
		public CPLLCIO Configuration { get; }

		public DataDrivenConfigurationController ConfigurationController { get; set; }

		public IComponentLogger Logger { get; set; }

		public IDictionary<string, SOLNOTECPropertyBase> Properties { get; } = new Dictionary<string, SOLNOTECPropertyBase>();

		public IDictionary<string, SOLNOTECAction> Actions { get; } = new Dictionary<string, SOLNOTECAction>();

		public IDictionary<string, SOLNOTECEvent> Events { get; } = new Dictionary<string, SOLNOTECEvent>();

		public IDictionary<string, ICPLLCTypeDefinition> TypeDefinitions { get; } = new Dictionary<string, ICPLLCTypeDefinition>();

		public CPLLCSDKExtensionBase Base { get; set; }

		public ReflectedAttributeDriverEntity Entity { get; set; }

		/// <summary>The physical device, polled through pollingUpdate every pollingSeconds.</summary>
		public SOLNOTECBaseDevice Device { get; set; }

		/// <summary>Licence gate; for a paired device written only by the platform.</summary>
		public bool isLicensed { get; set; }

		/// <summary>Debug flag; gates onConsole.</summary>
		public bool isTesting { get; set; }

		public bool isEnabled { get; set; }

		public bool isInitialized { get; set; }

		/// <summary>True while a configuration is applied (from ApplyConfigurationItems to onEnd).</summary>
		public bool initializing { get; protected set; }

		/// <summary>Device communication error.</summary>
		public bool _hasError;

		protected string _module;

		protected string _name;

		/// <summary>Item errors of the current ApplyConfigurationItems call.</summary>
		protected Dictionary<string, string> eDict { get; } = new Dictionary<string, string>();

		/// <summary>The console, whatever isTesting says.</summary>
		protected Action<string> toConsole { get; private set; }

		/// <summary>The console while isTesting, else null.</summary>
		public Action<string> onConsole
		{
			get { return isTesting ? toConsole : null; }
			set { toConsole = value; }
		}

		#endregion

		#region methods

		protected CPLLCSDKExtensionBase(DriverControllerCreationArgs args, DriverImplementationResources resources, string id) : base(id)
		{
			Settings = new CPLLCSDKDeviceSettings { isExtension = true };
			Configuration = new CPLLCIO(DataDrivenConfigurationControllerArgs.FromResources(args, resources, ControllerId), null) { onException = this.onException };
			polling = new SOLNOTECPolling { onTimedout = () => Device?.pollingUpdate(), onException = this.onException };
		}

		/// <summary>Logs the exception.</summary>
		public virtual void onException(string area, Exception ex)
		{
			onConsole?.Invoke(_module + " " + area + ": " + ex.Message);
			ErrorLog.Exception(_module + " " + area, ex);
		}

		public void startPolling()
		{
			onConsole?.Invoke($"{_module} startPolling({Device?.hasPolling}, {Device?.pollingSeconds})");
			polling.Start(Device != null && Device.hasPolling ? Device.pollingSeconds : 0);
		}

		public void stopPolling()
		{
			polling.Stop();
		}

		public override void Dispose()
		{
			onConsole?.Invoke($"{_module} Dispose()");
			polling.Dispose();
			base.Dispose();
		}

		#endregion

		#region configuration

		/// <summary>Starts the device's configuration; <paramref name="ui"/> adds the screen, click, tile-only and PIN prompts to standardPromptsExtension.</summary>
		public void beginExtension(bool ui = false, bool cover = false)
		{
			onConsole?.Invoke($"{_module} beginExtension(ui = {ui}, cover = {cover})");
			uiPrompts = ui;
		}

		/// <summary>Creates the configuration controller that applies the values through <paramref name="func"/>.</summary>
		public void endExtension(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
		{
			onConsole?.Invoke($"{_module} endExtension()");
			ConfigurationController = new DelegateDataDrivenConfigurationController(Configuration.Args, func);
			Configuration.ConfigurationController = ConfigurationController;
		}

		/// <summary>Adds the standard prompts selected by Settings.prompt*, with the def* defaults.</summary>
		public void standardPromptsExtension()
		{
			onConsole?.Invoke($"{_module} standardPromptsExtension(ui = {uiPrompts})");
			prompted = true;
			if (uiPrompts && Settings.promptScreen)
			{
				Configuration.addBoolean(keyPrefix + "home", "Home", "Show on the home page", Settings.defHome, false, false);
				Configuration.addBoolean(keyPrefix + "room", "Room", "Show in the room", Settings.defRoom, false, false);
			}
			if (uiPrompts && Settings.promptClick) Configuration.addBoolean(keyPrefix + "click", "Click", "Open the page when the tile is pressed", Settings.defClick, false, false);
			if (uiPrompts && Settings.promptTileOnly) Configuration.addBoolean(keyPrefix + "tileOnly", "Tile Only", "Show the tile only", Settings.defTileOnly, false, false);
			if (uiPrompts && Settings.promptPin) Configuration.addString(keyPrefix + "pin", "PIN", "PIN asked before use, empty for none", Settings.defPin, false, true);
			if (Settings.promptFeedback) Configuration.addBoolean(keyPrefix + "feedback", "Feedback Only", "Show only the state the device reports", Settings.defFeedback, false, false);
			if (Settings.promptAuto) Configuration.addNumber(keyPrefix + "auto", "Auto", "Time before the automatic return, 0 for never", long.TryParse(Settings.defAuto, out long auto) ? auto : 0, Settings.min, Settings.max, false, false);
			if (Settings.promptAutoSeconds) Configuration.addList(keyPrefix + "autoUnit", "Auto Unit", "Unit of the auto time", Settings.hasAutoSeconds ? Settings.uiAutoSeconds : Settings.uiAutoMinutes, new[] { Settings.uiAutoMinutes, Settings.uiAutoSeconds }, false);
			if (Settings.promptIcons)
			{
				Configuration.addString(keyPrefix + "iconOpen", "Open Icon", "Icon shown when open", Settings.iconOpen, false, false);
				Configuration.addString(keyPrefix + "iconClose", "Close Icon", "Icon shown when closed", Settings.iconClose, false, false);
			}
			if (Settings.promptPolling && Device != null) Configuration.addPolling(Device);
		}

		/// <summary>Stores the values and reads the standard prompts back into Settings; eDict holds the item errors.</summary>
		protected virtual ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
		{
			onConsole?.Invoke($"{_module} ApplyConfigurationItems({action}, {stepId})");
			initializing = true;
			eDict.Clear();
			Configuration.Update(values);
			if (prompted) { readPrompts(); }
			if (Device != null && Configuration.getString(fieldKeys.ff_pollingSeconds) != null) Device.pollingSeconds = (int)Configuration.getLong(fieldKeys.ff_pollingSeconds);
			return handleApplyConfigurationItemsReturn();
		}

		// The standard prompts back into Settings.
		private void readPrompts()
		{
			if (uiPrompts && Settings.promptScreen) { Settings.hasHome = Configuration.getBool(keyPrefix + "home"); Settings.hasRoom = Configuration.getBool(keyPrefix + "room"); }
			if (uiPrompts && Settings.promptClick) Settings.hasClick = Configuration.getBool(keyPrefix + "click");
			if (uiPrompts && Settings.promptTileOnly) Settings.hasTileOnly = Configuration.getBool(keyPrefix + "tileOnly");
			if (uiPrompts && Settings.promptPin) { Settings.initialPin = Configuration.getString(keyPrefix + "pin") ?? string.Empty; Settings.hasPin = Settings.initialPin != string.Empty; }
			if (Settings.promptFeedback) Settings.useOnlyFeedback = Configuration.getBool(keyPrefix + "feedback");
			if (Settings.promptAuto) Settings.autoClose = Configuration.getLong(keyPrefix + "auto");
			if (Settings.promptAuto && (Settings.autoClose < Settings.min || Settings.autoClose > Settings.max)) eDict[keyPrefix + "auto"] = $"Auto must be between {Settings.min} and {Settings.max}";
			if (Settings.promptAutoSeconds) Settings.hasAutoSeconds = Configuration.getString(keyPrefix + "autoUnit") == Settings.uiAutoSeconds;
			if (Settings.promptIcons) { Settings.iconOpen = Configuration.getString(keyPrefix + "iconOpen"); Settings.iconClose = Configuration.getString(keyPrefix + "iconClose"); }
		}

		/// <summary>Null when eDict is empty, else its errors.</summary>
		protected ConfigurationItemErrors handleApplyConfigurationItemsReturn()
		{
			onConsole?.Invoke($"{_module} handleApplyConfigurationItemsReturn({eDict.Count})");
			return eDict.Count == 0 ? null : new ConfigurationItemErrors(eDict, eDict.Values.First());
		}

		/// <summary>Ends a successful configuration and refreshes the UI.</summary>
		protected void onEnd()
		{
			onConsole?.Invoke($"{_module} onEnd({_name})");
			initializing = false;
			onInitialize();
			onUpdate();
		}

		public virtual void onInitialize() { }

		public virtual void onUpdate() { }

		/// <summary>Called when the licence ends; never changes isLicensed.</summary>
		public virtual void onLicenseExpired() { }

		/// <summary>Called when the licence is valid; refreshes the UI.</summary>
		public virtual void onIsLicensed()
		{
			onUpdate();
		}

		#endregion

		#region properties UI

		/// <summary>Creates the standard UI page properties (unless removed).</summary>
		public void establishPropertiesUI()
		{
			establish(namesUI);
		}

		/// <summary>Creates the standard tile properties (unless removed).</summary>
		public void establishPropertiesMain()
		{
			establish(namesMain);
		}

		/// <summary>Removes the standard UI properties, for a device without UI; they are not created again.</summary>
		public void removePropertiesUI()
		{
			onConsole?.Invoke($"{_module} removePropertiesUI()");
			uiRemoved = true;
			foreach (string name in namesUI.Concat(namesMain)) { if (Properties.Remove(name)) { Entity.UnregisterProperty(name); } }
		}

		private void establish(string[] names)
		{
			onConsole?.Invoke($"{_module} establish({string.Join(",", names)}, removed = {uiRemoved})");
			if (uiRemoved) { return; }
			foreach (string name in names.Where(n => !Properties.ContainsKey(n))) { new SOLNOTECProperty<string>(this, name); }
		}

		#endregion
	}
}

/*
 * Hosts the driver's platform entity, which owns licensing, debug logging, the configuration
 * controller, an optional serial transport and the extension entities paired to it. The
 * constructor stores the creation arguments, reads the starting debug state, then binds the
 * license and starts the debug flag files. establishController reads Transport, so establishSerial
 * has to run first when serial is used. establishPairedDevice queues each extension and wires it
 * to the onPlatformLicense, onPlatformDebug and onPlatformDisconnect events, and onEnd publishes
 * the queued entities. Configuration applies go through ApplyConfigurationItems, and the invalid*
 * helpers collect per-field errors that handleApplyConfigurationItemsReturn turns into the apply
 * result.
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.License;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.SDK.Platform.Interfaces;
using SOLNOTEC.Support;
using s = SOLNOTEC.SDK.Definitions.CPLLCSDKStringDefinitions;

using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Configuration.Data;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using Crestron.DeviceDrivers.SDK.EntityModel.Resources.Configuration.Data;
using Crestron.SimplSharp;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SOLNOTEC.SDK.Platform
{
	public class CPLLCSDKPlatform : ReflectedAttributeDriverEntity, IPlatform, ICPLLCConfigurable
	{
		#region public and protected events

		/// <summary>
		/// Raised by licenseStateChanged with the new license state; establishPairedDevice
		/// subscribes each paired device's onLicenseStateChanged to it.
		/// </summary>
		public event sendBool onPlatformLicense;
		/// <summary>
		/// Raised by handleDebug only when the combined debug state actually changes; each paired
		/// device's onDebuggingStateChange is subscribed.
		/// </summary>
		public event sendBool onPlatformDebug;
		/// <summary>
		/// Raised by handleDisconnect; CPLLCSDKPlatformExtension answers it by stopping its
		/// polling.
		/// </summary>
		public event sendNothing onPlatformDisconnect;

		#endregion

		#region private properties

		private LicenseKey _license = new LicenseKey(Assembly.GetExecutingAssembly(), 7200);

		internal LicenseKey license
		{
			get { return _license; }
			set { _license = value; }
		}

		private SOLNOTECLogger _debugLogger = new SOLNOTECLogger();

		internal SOLNOTECLogger debugLogger
		{
			get { return _debugLogger; }
			set { _debugLogger = value; }
		}

		private bool _debugging = false;

		internal bool debugging
		{
			get { return _debugging; }
			set { _debugging = value; }
		}

		/// <summary>
		/// Entities paired since the last onEnd; onEnd hands them to UpdateSubControllers and
		/// empties the list.
		/// </summary>
		private List<ConfigurableDriverEntity> _newEntities = new List<ConfigurableDriverEntity>();

		internal List<ConfigurableDriverEntity> newEntities
		{
			get { return _newEntities; }
			set { _newEntities = value; }
		}

		/// <summary>
		/// Controller IDs passed as removals at the next onEnd, which then empties the list.
		/// </summary>
		private List<string> _removedEntities = new List<string>();

		internal List<string> removedEntities
		{
			get { return _removedEntities; }
			set { _removedEntities = value; }
		}

		/// <summary>
		/// Paired extensions keyed by device ID, used to route updates in onUpdate, to spot repeat
		/// pairings in filterPairedDevice and to push license state in licenseStateChanged.
		/// </summary>
		private Dictionary<string, IPlatformExtension> _pairedDevices = new Dictionary<string, IPlatformExtension>();

		internal Dictionary<string, IPlatformExtension> pairedDevices
		{
			get { return _pairedDevices; }
			set { _pairedDevices = value; }
		}

		#endregion

        #region public and protected properties

		private DataDrivenConfigurationController _ConfigurationController;

		/// <summary>
		/// Gets the configuration controller. This controller handles the requesting and receiving of configuration items.
		/// </summary>
		public DataDrivenConfigurationController ConfigurationController
		{
			get
			{
				return _ConfigurationController;
			}
			set
			{
				_ConfigurationController = value;
			}
		}

		private string _deviceDefinition;

		internal string deviceDefinition
		{
			get { return _deviceDefinition; }
			set { _deviceDefinition = value; }
		}

		private string _licenseID;

		internal string licenseID
		{
			get { return _licenseID; }
			set { _licenseID = value; }
		}

		private string _licenseKey;

		internal string licenseKey
		{
			get { return _licenseKey; }
			set { _licenseKey = value; }
		}

		private Dictionary<string, ICPLLCAttribute> _attributes = new Dictionary<string, ICPLLCAttribute>();

		internal Dictionary<string, ICPLLCAttribute> attributes
		{
			get { return _attributes; }
			set { _attributes = value; }
		}

		private DriverControllerCreationArgs _driverControllerCreationArgs;

		internal DriverControllerCreationArgs DriverControllerCreationArgs
		{
			get { return _driverControllerCreationArgs; }
			set { _driverControllerCreationArgs = value; }
		}

		private DriverImplementationResources _driverImplementationResources;

		internal DriverImplementationResources DriverImplementationResources
		{
			get { return _driverImplementationResources; }
			set { _driverImplementationResources = value; }
		}

		private DataDrivenConfigurationControllerArgs _configurationControllerArgs;

		internal DataDrivenConfigurationControllerArgs ConfigurationControllerArgs
		{
			get { return _configurationControllerArgs; }
			set { _configurationControllerArgs = value; }
		}

		private CPLLCIO _configuration;

		internal CPLLCIO configuration
		{
			get { return _configuration; }
			set { _configuration = value; }
		}

		/// <summary>
		/// Field key to error message for one configuration apply; ApplyConfigurationItems replaces
		/// it at the start of each apply.
		/// </summary>
		private Dictionary<string, string> _errorMessages = new Dictionary<string, string>();

		internal Dictionary<string, string> errorMessages
		{
			get { return _errorMessages; }
			set { _errorMessages = value; }
		}

		/// <summary>
		/// One flag file is named after the executing assembly and the other uses the legacy name;
		/// either one being set turns debugging on through handleDebug.
		/// </summary>
		private SOLNOTECFileFlag _debugFile;

		internal SOLNOTECFileFlag debugFile
		{
			get { return _debugFile; }
			set { _debugFile = value; }
		}

		private SOLNOTECFileFlag _debugFileLegacy;

		internal SOLNOTECFileFlag debugFileLegacy
		{
			get { return _debugFileLegacy; }
			set { _debugFileLegacy = value; }
		}

		/// <summary>
		/// Starting debug state; handleDebug ORs it with both flag files, so while it is true,
		/// removing the flag files cannot turn debugging off.
		/// </summary>
		private bool _shouldLogDebug = false;

		internal bool shouldLogDebug
		{
			get { return _shouldLogDebug; }
			set { _shouldLogDebug = value; }
		}

		private string _driverVersionString = SOLNOTECCrypto.obf_plainTextPassword;

		internal string driverVersionString
		{
			get { return _driverVersionString; }
			set { _driverVersionString = value; }
		}

		private SOLNOTECBaseDevice _device;

		public SOLNOTECBaseDevice Device
		{
			get { return _device; }
			set {
				_device = value;
			}
		}

		private string _directory;
		public string Directory
		{
			get { return _directory; }
			set { _directory = value; }
		}

		/// <summary>
		/// Created only by establishSerial; establishController, setSerialChannel and sendSerial
		/// all check it for null.
		/// </summary>
		private DriverEntityTransportTxChannel _transport;

		public DriverEntityTransportTxChannel Transport
		{
			get { return _transport; }
			private set { _transport = value; }
		}

		/// <summary>
		/// Channel ID last given to the transport; empty until setSerialChannel succeeds, and
		/// sendSerial refuses to send while it is empty.
		/// </summary>
		private string _serialChannel = string.Empty;

		private string _temperatureScale = string.Empty;

		public string tempScale
		{
			get { return _temperatureScale; }
			private set { _temperatureScale = value; }
		}

		/// <summary>
		/// When true, pairing the first HVAC device also creates one shared HVAC overview entity.
		/// </summary>
		protected bool useHVACOverview { get; set; } = false;

		protected string hvacOverviewName { get; set; } = s.obfn_hvacOverview;

		private CPLLCSDKPairedHVACOverview _hvacOverview;

		protected CPLLCSDKPairedHVACOverview hvacOverview
		{
			get { return _hvacOverview; }
			private set { _hvacOverview = value; }
		}

		/// <summary>
		/// Controller ID to UX category and identity for each paired entity; onEnd publishes the
		/// whole map as the entity property.
		/// </summary>
		private IDictionary<string, PlatformManagedDevice> _managedDevices = new Dictionary<string, PlatformManagedDevice>();

		[EntityProperty(Id = s.obfn_platformManagedDevices)]
		public IDictionary<string, PlatformManagedDevice> ManagedDevices
		{
			get
			{
				return _managedDevices;
			}
			set
			{
				_managedDevices = value;
			}
		}

        #endregion

        #region methods

        /// <summary>
        /// toConsole is set before any logging, and debugging is read before onConsole is used,
        /// because onConsole returns toConsole only while debugging is true.
        /// </summary>
        public CPLLCSDKPlatform(DriverControllerCreationArgs args, DriverImplementationResources resources, SOLNOTECBaseDevice device, string module, string licenseID) : base(SOLNOTECStringDefinitions.platformRegistration)
        {
            DriverControllerCreationArgs = args;
            DriverImplementationResources = resources;
            Device = device;
            deviceDefinition = module;
            this.licenseID = licenseID;

            toConsole = traceMessage;

            // When this starts true, trace lines go to the debug logger, which prints through
            // debugConsole.
            debugging = CPLLCIO.isTesting();

            if (debugging)
            {
                debugLogger.Start();
                debugLogger.displayMessage = debugConsole;
            }

            onConsole?.Invoke(string.Format(s.s_debuggingOn, debugging));

            establishLicense();
            establishDebugging();

            ConfigurationControllerArgs = DataDrivenConfigurationControllerArgs.FromResources(DriverControllerCreationArgs, DriverImplementationResources, ControllerId);

            Directory = args.DriverDataDirectoryPath;
        }

        /// <summary>
        /// Seeds shouldLogDebug from the starting debug state and records the driver version for
        /// console banners. It then starts both flag files, sending their exceptions to onException
        /// and their changes to handleDebug.
        /// </summary>
        protected void establishDebugging()
		{
			string _module = Assembly.GetExecutingAssembly().GetName().Name;

			shouldLogDebug = debugging;
			driverVersionString = SOLNOTECLicenseFiles.driverVersion(Assembly.GetExecutingAssembly());
			if (driverVersionString == string.Empty) { driverVersionString = SOLNOTECCrypto.obf_plainTextPassword; }

			onConsole?.Invoke(s.s_platformDebug + _module);
			if (shouldLogDebug) CrestronConsole.PrintLine(deviceDefinition + SOLNOTECStringDefinitions.err_split + driverVersionString + SOLNOTECStringDefinitions.dqc_loggingEnabled);

			debugFile = new SOLNOTECFileFlag(SOLNOTECStringDefinitions.fileNameKey, _module);
			debugFileLegacy = new SOLNOTECFileFlag(SOLNOTECStringDefinitions.fileNameKey, SOLNOTECStringDefinitions.fileNameKeyLegacy);

			foreach (SOLNOTECFileFlag _flag in new[] { debugFile, debugFileLegacy })
			{
				_flag.onException = onException;
				_flag.onChanged = debugFlagChanged;
				_flag.Start();
			}
		}

		/// <summary>
		/// Debugging is on when any of three sources says so: the starting state, the
		/// assembly-named flag file or the legacy flag file. Example: the starting state is false
		/// and only the legacy file is set, so the result is true; if debugging was false, the
		/// banner prints, the logger starts, configuration console output goes to toConsole, and
		/// onPlatformDebug(true) reaches each paired device.
		/// </summary>
		protected virtual void handleDebug()
		{
			onConsole?.Invoke(s.s_platformCheckDebuggingStatus);

			bool _debugging = shouldLogDebug || (debugFile?.isSet ?? false) || (debugFileLegacy?.isSet ?? false);

			// No change means no banner and no event, so repeated flag notifications with the same
			// result do nothing.
			if (_debugging == debugging) { return; }

			CrestronConsole.PrintLine(deviceDefinition + SOLNOTECStringDefinitions.err_split + driverVersionString + SOLNOTECStringDefinitions.dqc_isEnabled + (_debugging ? s.s_true : s.s_false));

			debugging = _debugging;

			if (_debugging)
			{
				debugLogger.Start();

				// Keeps debugConsole if the constructor already set it; otherwise output goes
				// through displayMessage, which prints the same way.
				if (debugLogger.displayMessage == null)
				{
					debugLogger.displayMessage = displayMessage;
				}
			}

			if (configuration != null)
			{
				configuration.onConsole = _debugging ? toConsole : null;
			}

			onPlatformDebug?.Invoke(_debugging);
		}

		protected virtual void handleDisconnect()
		{
			onConsole?.Invoke(s.s_platformDisconnect);

			onPlatformDisconnect?.Invoke();
		}

		public override void Dispose()
		{
			onConsole?.Invoke(s.s_platformDispose);

			license?.Dispose();
			debugFile?.Dispose();
			debugFileLegacy?.Dispose();
			debugLogger?.Stop();
			base.Dispose();
		}

		#endregion

		#region licensing

		/// <summary>
		/// Binds the license to the ID given to the constructor and routes later license changes to
		/// licenseStateChanged; the console line shows the state before setID runs.
		/// </summary>
		protected void establishLicense()
		{
			onConsole?.Invoke(string.Format(s.s_platformLicensing, license.isLicensed));

			license.setID(licenseID);
			license.onLicensed = licenseStateChanged;
		}

		#endregion

		#region unique methods

		/// <summary>
		/// Handles Apply Configuration Item.
		/// </summary>
		/// <param name="action"></param>
		/// <param name="stepId"></param>
		/// <param name="values"></param>
		protected virtual ConfigurationItemErrors  ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
		{
			// The controller step changes nothing here. Every other step feeds its values into the
			// shared configuration, then refreshes the temperature scale and license key only when
			// those fields exist in attributes. This base version always returns null; derived
			// overrides that validate can report through handleApplyConfigurationItemsReturn.
			onConsole?.Invoke(string.Format(s.fmt_platformConfigAppliedAction, stepId, action));

			// A fresh dictionary for each apply, so errors from an earlier step do not carry into
			// this result.
			errorMessages = new Dictionary<string, string>();

			if (stepId == fieldKeys.sg_controller) // controller step...there is nothing we change here.
			{
				return null;
			}

			configuration.Update(values);

			if (attributes.ContainsKey(fieldKeys.ff_temperatureScale))
			{
				tempScale = configuration.getString(fieldKeys.ff_temperatureScale);
			}

			if (attributes.ContainsKey(fieldKeys.lf_licenseKey))
			{
				// Only a changed key is passed to the license, so reapplying unchanged values does
				// not recheck it.
				if (attributes[fieldKeys.lf_licenseKey].Changed)
				{
					licenseKey = configuration.getString(fieldKeys.lf_licenseKey);
					license.Changed(licenseKey);
				}
			}
			else
			{
				// A driver with no license key field tells the license to ignore licensing.
				license.ignoreLicense();
			}

			return null;
		}

		/// <summary>
		/// Lets callers skip a device whose ID is already paired, because pairedDevices.Add in
		/// establishPairedDevice throws ArgumentException for a repeated ID.
		/// </summary>
		protected bool filterPairedDevice(SOLNOTECBaseDevice device)
		{
			onConsole?.Invoke(s.s_platformFilterDevice + device.ID);

			return pairedDevices.ContainsKey(device.ID);
		}

		/// <summary>
		/// Subscribes the extension to license, debug and disconnect events and queues its entity
		/// for the next onEnd. It also records the extension in ManagedDevices, forwards its
		/// console and exceptions, copies the current debug and license state and calls Link.
		/// paired must also be a ReflectedAttributeDriverEntity and an IPlatformDevice, or the
		/// casts throw InvalidCastException.
		/// </summary>
		protected void establishPairedDevice(IPlatformExtension paired, SOLNOTECBaseDevice device, DeviceUxCategory ux)
        {
            onConsole?.Invoke(string.Format(s.fmt_platformExtension, device.ID, ux));

            CPLLCHVACDevice _hvacDevice = device as CPLLCHVACDevice;

			// The overview is created once, before the first HVAC device is recorded. Its own
			// device is a plain SOLNOTECBaseDevice, so the nested establishPairedDevice call does
			// not come back here.
			if (_hvacDevice != null && useHVACOverview && hvacOverview == null) { establishHVACOverview(); }

            onPlatformLicense += paired.onLicenseStateChanged;
            onPlatformDebug += paired.onDebuggingStateChange;
            onPlatformDisconnect += paired.onPlatformDisconnect;

            ReflectedAttributeDriverEntity _entity = (ReflectedAttributeDriverEntity)paired;
            IPlatformDevice _paired = (IPlatformDevice)paired;

            newEntities.Add(new ConfigurableDriverEntity(_entity.ControllerId, _entity, _paired.ConfigurationController));
            // Keyed by the entity's controller ID; a repeated ID throws ArgumentException.
            ManagedDevices.Add(_entity.ControllerId, new PlatformManagedDevice(ux, device.Name, device.Manufacturer, device.Model, device.SerialNumber));

            paired.onExtensionConsole += pairedConsole;
            paired.onExtensionException += onException;

            paired.isTesting = debugging;

            // State is copied before Link, so Link runs with the current license and debug values.
            paired.isLicensed = license.isLicensed;
            paired.Link();

            pairedDevices.Add(device.ID, paired);

			// The overview pairs itself first, and each HVAC device is then added to it after its
			// own pairing.
			if (_hvacDevice != null) { hvacOverview?.addDevice(_hvacDevice); }
        }

		/// <summary>
		/// Builds a synthetic device for the overview that takes the platform device's
		/// manufacturer, or an empty string when Device is null, and pairs it as an HVAC entity.
		/// </summary>
		private void establishHVACOverview()
		{
			onConsole?.Invoke(s.fmt_platformHVAC_OV + hvacOverviewName);

			SOLNOTECBaseDevice _device = new SOLNOTECBaseDevice
			{
				ID = SOLNOTECStringDefinitions.hvacOverviewID,
				Name = hvacOverviewName,
				Manufacturer = Device?.Manufacturer ?? string.Empty,
				Model = SOLNOTECStringDefinitions.hvacOverviewName
			};

			hvacOverview = new CPLLCSDKPairedHVACOverview(this, _device, 20, debugging);
			establishPairedDevice(hvacOverview, _device, DeviceUxCategory.Hvac);
		}

		/// <summary>
		/// The pending lists are copied and cleared before UpdateSubControllers runs, so anything
		/// queued during that call waits for the next onEnd and is neither lost nor sent twice. The
		/// whole ManagedDevices map is then published again.
		/// </summary>
		protected void onEnd()
		{
            onConsole?.Invoke(string.Format(s.fmt_platformEndDevices, newEntities.Count));

            List<ConfigurableDriverEntity> _entitiesToAdd = newEntities.ToList();
            List<string> _entitiesToRemove = removedEntities.ToList();

            newEntities.Clear();
            removedEntities.Clear();

			UpdateSubControllers(_entitiesToAdd, _entitiesToRemove);

			NotifyPropertyChanged(s.pf_ManagedDevices, CreateValueForEntries(ManagedDevices)); // Ensures that the device list is always up to date.
		}

		/// <summary>
		/// Does nothing while unlicensed. A paired device gets Update, and any HVAC device also
		/// refreshes the overview; exceptions are logged and not passed to the caller.
		/// </summary>
		protected void onUpdate(SOLNOTECBaseDevice device)
		{
			try
			{
				onConsole?.Invoke(string.Format(s.fmt_platformUpdatedDevices, license.isLicensed, device.ID));

				if (license.isLicensed == false) { return; }

				if (pairedDevices.ContainsKey(device.ID))
				{
					pairedDevices[device.ID].Update();
				}

				if (device is CPLLCHVACDevice)
				{
					hvacOverview?.update(device);
				}
			}
			catch(Exception ex)
			{
				onException(SOLNOTECStringDefinitions.ex_platformUpdate, ex);
			}
		}

		/// <summary>
		/// configuration must already exist. Creates the transport that establishController wires
		/// into the configuration controller, so this has to run first.
		/// </summary>
		protected void establishSerial(long baud = 9600, long databits = 8, long stopbits = 1, string parity = "None")
		{
			onConsole?.Invoke(string.Format(s.fmt_platformEstablishSerialLogger, baud, databits, stopbits, parity));

			configuration.establishSerial(baud, databits, stopbits, parity);

			Transport = new DriverEntityTransportTxChannel();
		}

		/// <summary>
		/// With a transport, the controller also gets its set and unset delegates. In both cases
		/// ApplyConfigurationItems handles applies and the controller is shared with configuration.
		/// </summary>
		protected void establishController()
		{
			onConsole?.Invoke(string.Format(s.fmt_platformEstablishController, Transport != null));

			if (Transport != null)
			{
				ConfigurationController = new DelegateDataDrivenConfigurationController(configuration.Args, ApplyConfigurationItems, Transport.SetTransportImplementation, Transport.UnsetTransportImplementation);
			}
			else
			{
				ConfigurationController = new DelegateDataDrivenConfigurationController(configuration.Args, ApplyConfigurationItems);
			}

			configuration.ConfigurationController = ConfigurationController;
		}

		protected bool isSerialStep(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId)
		{
			onConsole?.Invoke(string.Format(s.fmt_platformIsSerial, action, stepId));

			// && binds tighter than ||, so the Initial action always counts as a serial step,
			// while Update counts only for the connection-type step. Example: Update with stepId
			// sg_controller gives false.
			return action == DataDrivenConfigurationController.ApplyConfigurationAction.Initial || action == DataDrivenConfigurationController.ApplyConfigurationAction.Update && stepId == fieldKeys.sg_connectionType;
		}

		/// <summary>
		/// Reads and trims the configured channel, so " 2 " becomes "2". Returns false with no
		/// transport or an empty channel, and true without touching the transport when the channel
		/// is unchanged. Otherwise it sets the channel on the transport and remembers it.
		/// </summary>
		protected bool setSerialChannel()
		{
			string _channel = (configuration.getString(fieldKeys.lf_serialChannel) ?? string.Empty).Trim();

			onConsole?.Invoke(s.s_platformSetChannel + _channel + s.s_platformFor + _serialChannel);

			if (Transport == null || _channel == string.Empty) { return false; }

			if (_channel == _serialChannel) { return true; }
			Transport.SetChannelId(_channel);
			_serialChannel = _channel;
			return true;
		}

		/// <summary>
		/// Needs both a transport and a channel set through setSerialChannel; send failures are
		/// logged and reported as false.
		/// </summary>
		protected bool sendSerial(string payload)
		{
			onConsole?.Invoke(s.s_platformSendPayload + SOLNOTECDump.Hex(string.Empty, payload));

			if (Transport == null || _serialChannel == string.Empty)
			{
				onConsole?.Invoke(s.s_platformNoTransport);
				return false;
			}

			try
			{
				Transport.Send(payload);
				return true;
			}
			catch(Exception ex)
			{
				onException(SOLNOTECStringDefinitions.ex_platformSendSerial, ex);
			}

			return false;
		}

		/// <summary>
		/// The invalid* helpers record one message per field for each apply; a second report for
		/// the same field is ignored, because Dictionary.Add would throw on a repeated key.
		/// </summary>
		protected void invalidIPAddress()
		{
			onConsole?.Invoke(s.s_platformInvalidIPAddress);
			if (errorMessages.ContainsKey(fieldKeys.lf_ipAddress)) { return; }

			errorMessages.Add(fieldKeys.lf_ipAddress, s.s_apiIPAddress);
		}

        protected void invalidUsernamePassword()
		{
			onConsole?.Invoke(s.s_platformInvalidUserPass);
			if (errorMessages.ContainsKey(fieldKeys.lf_username)) { return; }

			errorMessages.Add(fieldKeys.lf_username, s.s_apiUserPass);
		}

		protected void invalidToken()
		{
			onConsole?.Invoke(s.s_platformInvalidToken);
			if (errorMessages.ContainsKey(fieldKeys.lf_token)) { return; }

			errorMessages.Add(fieldKeys.lf_token, s.s_apiToken);
		}

		protected void invalidURL()
		{
			onConsole?.Invoke(s.s_platformInvalidURL);
			if (errorMessages.ContainsKey(fieldKeys.lf_URL)) { return; }

			errorMessages.Add(fieldKeys.lf_URL, s.s_apiURL);
		}

		/// <summary>
		/// Null means success. Otherwise all field messages are returned, with the first in the
		/// dictionary's enumeration order as the summary; after only invalidToken, that summary is
		/// the token message.
		/// </summary>
		protected ConfigurationItemErrors handleApplyConfigurationItemsReturn()
		{
			onConsole?.Invoke(string.Format(s.fmt_platformApplyErrors, errorMessages.Count));

			if (errorMessages.Count <= 0) return null;

			return new ConfigurationItemErrors(errorMessages, errorMessages.Values.ToList()[0]);
		}

		/// <summary>
		/// Set to traceMessage in the constructor, so console text goes to the debug logger.
		/// </summary>
		protected Action<string> toConsole { get; }

		/// <summary>
		/// Null while debugging is off, which makes every onConsole?.Invoke do nothing.
		/// </summary>
		protected Action<string> onConsole { get { return debugging ? toConsole : null; } }

		/// <summary>
		/// Console output depends on debugging, but ErrorLog receives every exception.
		/// </summary>
		protected void onException(string area, Exception ex)
		{
			onError(area + SOLNOTECStringDefinitions.err_split + ex.Message);
			ErrorLog.Error(area + SOLNOTECStringDefinitions.err_split + ex.Message);
		}

		/// <summary>
		/// Frames the message between two banner lines; prints nothing while debugging is off.
		/// </summary>
		protected void onError(string message)
		{
			onConsole?.Invoke(s.s_platformBanner + deviceDefinition + s.s_platformBannerNL);
			onConsole?.Invoke(s.s_platformBanner + deviceDefinition + SOLNOTECStringDefinitions.err_split + message);
			onConsole?.Invoke(s.s_platformBanner + deviceDefinition + s.s_platformBannerNL);
		}

		private void traceMessage(string content)
		{
			debugLogger.Log(content);
		}

		private void debugConsole(string content)
		{
			CrestronConsole.PrintLine(deviceDefinition + SOLNOTECStringDefinitions.err_split + content);
		}

		/// <summary>
		/// The flag's own state is not used; handleDebug rereads all three sources.
		/// </summary>
		private void debugFlagChanged(bool state)
		{
			handleDebug();
		}

		private void displayMessage(string content)
		{
			CrestronConsole.PrintLine(deviceDefinition + SOLNOTECStringDefinitions.err_split + content);
		}

		/// <summary>
		/// Announces the new state, then sets isLicensed and calls onLicenseStateChanged on each
		/// paired extension. A lost license is printed as an error banner.
		/// </summary>
		private void licenseStateChanged()
		{
			onConsole?.Invoke(string.Format(s.fmt_platformLicenseChanged, license.isLicensed));

			onPlatformLicense?.Invoke(license.isLicensed);

			if (license.isLicensed)
			{
				onConsole?.Invoke(s.s_platformBanner + deviceDefinition + s.s_platformBannerOn);
			}
			else
			{
				onError(s.s_platformBanner + deviceDefinition + s.s_platformBannerOff);
			}

			foreach(KeyValuePair<string, IPlatformExtension> _paired in pairedDevices)
			{
				_paired.Value.isLicensed = license.isLicensed;
				_paired.Value.onLicenseStateChanged(license.isLicensed);
			}
		}

		private void pairedConsole(string content)
		{
			onConsole?.Invoke(content);
		}

        #endregion
    }
}

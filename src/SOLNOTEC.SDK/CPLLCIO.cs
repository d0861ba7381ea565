using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SOLNOTEC.BaseClass;
using SOLNOTEC.License;
using SOLNOTEC.Support;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace SOLNOTEC.SDK
{
    /// <summary>Ids of the configuration steps and items the SDK defines.</summary>
    public static class fieldKeys
    {
        public const string sg_controller = "Controller";
        public const string sg_connectionType = "Connection";
        public const string ff_temperatureScale = "supported_temps";
        public const string ff_pollingSeconds = "pollingSeconds";
        public const string lf_licenseKey = "LicenseKey";
        public const string lf_serialChannel = "SerialChannel";
        public const string lf_ipAddress = "IPAddress";
        public const string lf_username = "Username";
        public const string lf_token = "Token";
        public const string lf_URL = "URL";
    }

    /// <summary>
    /// Builds configuration steps and items into the controller args, keeps the applied values
    /// and the saved (non-UI) values, which persist in the driver's data folder.
    /// </summary>
    public class CPLLCIO
    {
        #region Fields

        private class Item : ICPLLCAttribute
        {
            public ConfigurationItemDefinition Definition;
            public DriverEntityValue? Value;
            public bool Changed { get; set; }
        }

        private readonly IDictionary<string, ICPLLCAttribute> attributes;
        private readonly Dictionary<string, Item> items = new Dictionary<string, Item>();
        private Dictionary<string, JToken> saved;
        private string step;

        // The step of the items added before any addStep.
        private const string cDefaultStep = "Specific Attributes";

        public Action<string, Exception> onException = null;

        #endregion

        #region Properties

        public Action<string> onConsole { get; set; }

        /// <summary>The wrapped args: steps and items go to Args.Definition.</summary>
        public DataDrivenConfigurationControllerArgs Args { get; }

        public DataDrivenConfigurationController ConfigurationController { get; set; }

        #endregion

        /// <param name="args">Args to fill; saved values live in args.DataDirectory.</param>
        /// <param name="attributes">Shared dictionary where every item is registered by key.</param>
        public CPLLCIO(DataDrivenConfigurationControllerArgs args, IDictionary<string, ICPLLCAttribute> attributes)
        {
            this.Args = args;
            this.attributes = attributes ?? new Dictionary<string, ICPLLCAttribute>();
        }

        #region Static

        /// <summary>True when a development or debug marker is present. Never affects licensing.</summary>
        public static bool isTesting()
        {
            return SOLNOTECLicenseFiles.isDevelopment() || SOLNOTECLicenseFiles.flagExists(@"\debug", Assembly.GetExecutingAssembly().GetName().Name);
        }

        /// <summary>Applies the installer's fill-in file to the item defaults; a value that does not convert leaves its item's default.</summary>
        public static void fillIn(List<ConfigurationItemDefinition> items, Action<string, Exception> onException = null)
        {
            FillIns fillIns = new FillIns(Assembly.GetExecutingAssembly());
            foreach (ConfigurationItemDefinition item in items)
            {
                string v = fillIns.getParameter(item.Id, null);
                if (v == null) continue;
                try
                {
                    item.DefaultValue = item.Type == ConfigurationItemType.Integer ? new DriverEntityValue(Convert.ToInt64(v, CultureInfo.InvariantCulture))
                        : item.Type == ConfigurationItemType.Boolean ? new DriverEntityValue(Convert.ToBoolean(v, CultureInfo.InvariantCulture))
                        : new DriverEntityValue(v);
                }
                catch (Exception ex) { onException?.Invoke("[CPLLCIO]: fillIn(" + item.Id + ")", ex); }
            }
        }

        public static DriverEntityAvailableValue CreateAvailableValue(string value, string label)
        {
            return new DriverEntityAvailableValue(value, displayProperty: new DriverEntityLocalizedString(label, null));
        }

        #endregion

        #region Definition

        /// <summary>Starts a step; the items added next belong to it.</summary>
        public void addStep(string step)
        {
            this.onConsole?.Invoke("[CPLLCIO]: addStep(" + step + ")");
            this.step = step;
            if (!Args.Definition.Steps.Any(s => s.Id == step)) Args.Definition.Steps.Add(new ConfigurationStepDefinition { Id = step });
        }

        /// <param name="secret">Password entry.</param>
        public void addString(string key, string label, string description, string def, bool required, bool secret)
        {
            add(key, label, description, secret ? ConfigurationItemType.Password : ConfigurationItemType.Text, new DriverEntityValue(def), required);
        }

        /// <summary>Integer item in [min, max]; secret does not apply to numbers.</summary>
        public void addNumber(string key, string label, string description, long def, long min, long max, bool required, bool secret)
        {
            add(key, label, description, ConfigurationItemType.Integer, new DriverEntityValue(def), required).Range = new DriverEntityValueRange(min, max, 1);
        }

        /// <summary>Boolean item; secret does not apply.</summary>
        public void addBoolean(string key, string label, string description, bool def, bool required, bool secret)
        {
            add(key, label, description, ConfigurationItemType.Boolean, new DriverEntityValue(def), required);
        }

        public void addList(string key, string label, string description, string def, string[] choices, bool required)
        {
            add(key, label, description, ConfigurationItemType.List, new DriverEntityValue(def), required).AvailableValues = choices.Select(c => CreateAvailableValue(c, c)).ToList();
        }

        /// <summary>Polling interval item fieldKeys.ff_pollingSeconds, within the device's range.</summary>
        public void addPolling(SOLNOTECBaseDevice device)
        {
            addNumber(fieldKeys.ff_pollingSeconds, "Polling", "Seconds between polling for updates", Math.Clamp(device.pollingSeconds, device.pollingMin, device.pollingMax), device.pollingMin, device.pollingMax, false, false);
        }

        /// <summary>Temperature scale item fieldKeys.ff_temperatureScale ("device" leaves it to the device).</summary>
        public void addTempScale(bool required, string def = null)
        {
            add(fieldKeys.ff_temperatureScale, "Temperature Scale", "Scale shown on the UI", ConfigurationItemType.List, new DriverEntityValue(def ?? "device"), required).AvailableValues =
                new List<DriverEntityAvailableValue> { CreateAvailableValue("device", "Device"), CreateAvailableValue("celsius", "Celsius"), CreateAvailableValue("fahrenheit", "Fahrenheit") };
        }

        /// <summary>Licence key item fieldKeys.lf_licenseKey.</summary>
        public void addLM(string url)
        {
            addString(fieldKeys.lf_licenseKey, "License Key", "License key for this processor, from " + url, string.Empty, false, false);
        }

        /// <summary>Connection step with the serial channel item, carrying the comm spec.</summary>
        public void establishSerial(long baud, long databits, long stopbits, string parity)
        {
            addStep(fieldKeys.sg_connectionType);
            add(fieldKeys.lf_serialChannel, "Serial Port", "Serial channel of the RS-485 bus", ConfigurationItemType.SerialChannel, null, true).Options =
                new Dictionary<string, object> { { "baudRate", baud }, { "dataBits", databits }, { "stopBits", stopbits }, { "parity", parity } };
        }

        private ConfigurationItemDefinition add(string key, string label, string description, ConfigurationItemType type, DriverEntityValue? def, bool required)
        {
            if (step == null) addStep(cDefaultStep);
            this.onConsole?.Invoke("[CPLLCIO]: add " + type + " " + key + " to " + step);
            ConfigurationItemDefinition definition = new ConfigurationItemDefinition { Id = key, StepId = step, Label = label, Description = description, Type = type, Required = required, DefaultValue = def };
            if (!items.TryGetValue(key, out Item item)) items[key] = item = new Item();
            item.Definition = definition;
            attributes[key] = item;
            Args.Definition.Items.RemoveAll(i => i.Id == key);
            Args.Definition.Items.Add(definition);
            return definition;
        }

        #endregion

        #region Values

        /// <summary>Stores the applied values; an item is Changed only when its value is new.</summary>
        public void Update(IDictionary<string, DriverEntityValue?> values)
        {
            foreach (KeyValuePair<string, Item> pair in items)
            {
                DriverEntityValue? value = null;
                pair.Value.Changed = values != null && values.TryGetValue(pair.Key, out value) && !Nullable.Equals(value, pair.Value.Value);
                if (!pair.Value.Changed) continue;
                pair.Value.Value = value;
                this.onConsole?.Invoke("[CPLLCIO]: changed " + pair.Key);
            }
        }

        public string getString(string key) => current(key)?.ToString();

        public long getLong(string key) => current(key)?.GetValue<long>() ?? 0;

        public bool getBool(string key) => current(key)?.GetValue<bool>() ?? false;

        // The applied value, else the item's default; null for an unknown key.
        private DriverEntityValue? current(string key) => items.TryGetValue(key, out Item item) ? item.Value ?? item.Definition.DefaultValue : null;

        #endregion

        #region Saved values

        /// <summary>Declares a saved value with its default.</summary>
        public void addSaved<T>(string key, T def)
        {
            if (!store().ContainsKey(key)) store()[key] = token(def);
        }

        public T getSaved<T>(string key, T def)
        {
            return store().TryGetValue(key, out JToken t) && t.Type != JTokenType.Null ? t.ToObject<T>() : def;
        }

        /// <summary>Sets a saved value and writes the file.</summary>
        /// <param name="onError">Failure hook, onException when null.</param>
        public void storeSaved<T>(string key, T value, Action<string, Exception> onError)
        {
            try
            {
                lock (store())
                {
                    store()[key] = token(value);
                    if (path() == null) return;
                    Directory.CreateDirectory(Args.DataDirectory);
                    File.WriteAllText(path(), JsonConvert.SerializeObject(saved, Formatting.Indented));
                }
            }
            catch (Exception ex) { (onError ?? onException)?.Invoke("[CPLLCIO]: storeSaved(" + key + ")", ex); }
        }

        private static JToken token(object value) => value == null ? JValue.CreateNull() : JToken.FromObject(value);

        private string path() => string.IsNullOrEmpty(Args.DataDirectory) ? null : Path.Combine(Args.DataDirectory, "SOLNOTEC-" + Args.ControllerId + "-Saved.json");

        // The saved values, read from the file on first use.
        private Dictionary<string, JToken> store()
        {
            if (saved != null) return saved;
            try
            {
                if (path() != null && File.Exists(path())) saved = JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(path()));
            }
            catch (Exception ex) { onException?.Invoke("[CPLLCIO]: reading saved values", ex); }
            return saved ??= new Dictionary<string, JToken>();
        }

        #endregion
    }
}

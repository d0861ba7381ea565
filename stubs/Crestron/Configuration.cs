// Stand-in for Crestron's SDK (Crestron Home / Device Driver SDK), written from the project's callers.
//
// Host-facing API:
//   DataDrivenConfigurationController: Args (.Definition.Steps / .Items),
//     ConfigurationItemErrors ApplyValues(ApplyConfigurationAction, string stepId, IDictionary<string, DriverEntityValue?> values),
//     bool SetTransport(IDriverEntityTransport)  (false when the driver gave no transport delegate)
//   DriverEntityTransportTxChannel: Send(data) -> implementation.Send(channel id, data)
//   IDriverEntityTransport: the host's side of the transport; data carries one byte per char (ISO-8859-1).
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    public abstract class DataDrivenConfigurationController
    {
        public enum ApplyConfigurationAction
        {
            Initial,
            Update,
            test,
            apply
        }

        protected DataDrivenConfigurationController(DataDrivenConfigurationControllerArgs args)
        {
            Args = args;
        }

        public DataDrivenConfigurationControllerArgs Args { get; }

        public abstract ConfigurationItemErrors ApplyValues(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values);

        public abstract bool SetTransport(IDriverEntityTransport transport);
    }

    public class DelegateDataDrivenConfigurationController : DataDrivenConfigurationController
    {
        public delegate ConfigurationItemErrors ApplyConfigurationItemValuesFunc(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values);

        private readonly ApplyConfigurationItemValuesFunc _apply;
        private readonly System.Action<IDriverEntityTransport> _setTransport;

        public DelegateDataDrivenConfigurationController(DataDrivenConfigurationControllerArgs args, ApplyConfigurationItemValuesFunc applyConfigurationItemValues,
            System.Action<IDriverEntityTransport> setTransportImplementation = null, System.Action unsetTransportImplementation = null)
            : base(args)
        {
            _apply = applyConfigurationItemValues;
            _setTransport = setTransportImplementation;
        }

        public override ConfigurationItemErrors ApplyValues(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values) =>
            _apply?.Invoke(action, stepId, values ?? new Dictionary<string, DriverEntityValue?>());

        public override bool SetTransport(IDriverEntityTransport transport)
        {
            if (_setTransport == null) return false;
            _setTransport(transport);
            return true;
        }
    }

    public class DataDrivenConfigurationControllerArgs
    {
        public DataDrivenConfigurationControllerArgs(string controllerId)
        {
            ControllerId = controllerId;
        }

        public static DataDrivenConfigurationControllerArgs FromResources(DriverControllerCreationArgs args, DriverImplementationResources resources, string controllerId) =>
            new DataDrivenConfigurationControllerArgs(controllerId) { DataDirectory = args?.DriverDataDirectoryPath };

        public string ControllerId { get; }

        // The driver's data folder (DriverControllerCreationArgs.DriverDataDirectoryPath), kept by FromResources.
        public string DataDirectory { get; set; }

        public ConfigurationDefinition Definition { get; set; } = new ConfigurationDefinition();
    }

    // The steps and items a driver defines; items point to their step through StepId.
    public class ConfigurationDefinition
    {
        public List<ConfigurationStepDefinition> Steps { get; set; } = new List<ConfigurationStepDefinition>();

        public List<ConfigurationItemDefinition> Items { get; set; } = new List<ConfigurationItemDefinition>();

        public IEnumerable<ConfigurationItemDefinition> ItemsOfStep(string stepId) => Items.Where(item => item.StepId == stepId);
    }

    public class ConfigurationStepDefinition
    {
        public string Id { get; set; }
    }

    public enum ConfigurationItemType
    {
        Text,
        Password,
        Integer,
        Boolean,
        List,
        SerialChannel
    }

    public class ConfigurationItemDefinition
    {
        public string Id { get; set; }

        public string StepId { get; set; }

        public string Label { get; set; }

        public string Description { get; set; }

        public ConfigurationItemType Type { get; set; }

        public bool Required { get; set; }

        public DriverEntityValue? DefaultValue { get; set; }

        public List<DriverEntityAvailableValue> AvailableValues { get; set; } = new List<DriverEntityAvailableValue>();

        public DriverEntityValueRange Range { get; set; }

        // Anything else the driver wants to keep with the item (e.g. serial settings).
        public Dictionary<string, object> Options { get; set; } = new Dictionary<string, object>();
    }

    // What an apply returns when values are refused: the message shown (the item errors are not kept).
    public class ConfigurationItemErrors
    {
        public ConfigurationItemErrors(IDictionary<string, string> itemErrors, string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    // Implemented by the host: carries data sent on a channel.
    public interface IDriverEntityTransport
    {
        void Send(string channelId, string data);
    }

    // The driver's transmit side; sends nothing until it has both an implementation and a channel id.
    public class DriverEntityTransportTxChannel
    {
        private volatile IDriverEntityTransport _implementation;
        private volatile string _channelId;

        public void SetTransportImplementation(IDriverEntityTransport transport) => _implementation = transport;

        public void UnsetTransportImplementation() => _implementation = null;

        public void SetChannelId(string channelId) => _channelId = channelId;

        public void Send(string data)
        {
            IDriverEntityTransport implementation = _implementation;
            string channelId = _channelId;
            if (implementation == null || string.IsNullOrEmpty(channelId) || data == null) return;
            implementation.Send(channelId, data);
        }
    }
}

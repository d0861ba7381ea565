using System.Collections.Generic;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Fenverel.LinkIT.Tests
{
    /// <summary>A caller's own sub-device for the adapter and widget tests: the extension base as its own entity, with its apply and end exposed.</summary>
    public class TestOwner : CPLLCSDKExtensionBase
    {
        public TestOwner(string data, string id) : base(new DriverControllerCreationArgs(data), null, id) { Base = this; Entity = this; }

        public ConfigurationItemErrors apply(DataDrivenConfigurationController.ApplyConfigurationAction action, string step, IDictionary<string, DriverEntityValue?> values) => ApplyConfigurationItems(action, step, values);

        public void end() => onEnd();
    }
}

using Crestron.DeviceDrivers.SDK.EntityModel;
using System;
using System.Collections.Generic;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK
{
    /// <summary>
    /// The SOLNOTEC SDK driver container: what every device adapter, UI extension and
    /// entity wrapper uses of the entity that owns it.
    /// </summary>
    public interface ICPLLCOwner
    {
        CPLLCSDKDeviceSettings Settings { get; }
        bool isTesting { get; set; }
        bool isLicensed { get; set; }
        bool isEnabled { get; set; }
        bool isInitialized { get; set; }
        bool initializing { get; }

        IDictionary<string, SOLNOTECPropertyBase> Properties { get; }
        IDictionary<string, SOLNOTECAction> Actions { get; }
        IDictionary<string, SOLNOTECEvent> Events { get; }
        IDictionary<string, ICPLLCTypeDefinition> TypeDefinitions { get; }

        CPLLCSDKExtensionBase Base { get; set; }
        ReflectedAttributeDriverEntity Entity { get; set; }

        /// <summary>The configuration items and saved values of this device.</summary>
        CPLLCIO Configuration { get; }

        void beginExtension(bool ui = false, bool cover = false);
        void endExtension(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func);
        void standardPromptsExtension();
        void startPolling();
        void stopPolling();
    }

    /// <summary>An entity data-type definition registered on the owner.</summary>
    public interface ICPLLCTypeDefinition
    {
    }
}

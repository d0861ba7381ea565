using Crestron.DeviceDrivers.SDK.EntityModel;

namespace SOLNOTEC.SDK
{
    /// <summary>One configuration item registered by a CPLLCIO.</summary>
    public interface ICPLLCAttribute
    {
        /// <summary>True when the last CPLLCIO.Update brought a new value for this item.</summary>
        bool Changed { get; }
    }

    /// <summary>An entity that owns a configuration controller.</summary>
    public interface ICPLLCConfigurable
    {
        DataDrivenConfigurationController ConfigurationController { get; set; }
    }
}

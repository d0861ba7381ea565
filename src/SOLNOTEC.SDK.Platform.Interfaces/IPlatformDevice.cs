using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.Events;
using Crestron.DeviceDrivers.SDK.EntityModel;

namespace SOLNOTEC.SDK.Platform.Interfaces
{
    /// <summary>
    /// Defining specifications for the platform device
    /// </summary>
    public interface IPlatformDevice
    {
        /// <summary>
        /// Reference to the Device Drivers Configuration Controller
        /// </summary>
        DataDrivenConfigurationController ConfigurationController { get; set; }

        /// <summary>
        /// Reference to the Device Drivers Logger
        /// </summary>
        IComponentLogger Logger { get; set; }

        /// <summary>
        /// returns if the device is licensed for operation
        /// </summary>
        bool isLicensed { get; set; }
    }
}

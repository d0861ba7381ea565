using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;


namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// Represents Crestron's platform:ManagedDevice definition
    /// </summary>
    [EntityDataType(Id = "platform:ManagedDevice")]
    public class PlatformManagedDevice
    {
        public PlatformManagedDevice(DeviceUxCategory uxCategory, string name, string manufacturer, string model, string serialNumber)
        {
            UxCategory = uxCategory;
            Name = name;
            Manufacturer = manufacturer;
            Model = model;
            SerialNumber = serialNumber;
        }
        /// <summary>
        /// Gets the user experience category
        /// </summary>
        [EntityProperty]
        public DeviceUxCategory UxCategory { get; private set; }
        /// <summary>
        /// Gets the name exposed to the user
        /// </summary>
        [EntityProperty]
        public string Name { get; private set; }
        /// <summary>
        /// Gets the manufacturer's name
        /// </summary>
        [EntityProperty]
        public string Manufacturer { get; private set; }
        /// <summary>
        /// Gets the model name/descriptor
        /// </summary>
        [EntityProperty]
        public string Model { get; private set; }
        /// <summary>
        /// Gets the serial number.
        /// </summary>
        [EntityProperty]
        public string SerialNumber { get; private set; }
    }
}

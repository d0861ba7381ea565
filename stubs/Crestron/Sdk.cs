// Stand-in for Crestron's SDK (Crestron Home / Device Driver SDK), written from the project's callers.

namespace Crestron.DeviceDrivers.SDK
{
    // Resources the host hands to a driver; the callers read nothing from it.
    public class DriverImplementationResources
    {
    }

    // Logger a device may be given; the callers call no member of it.
    public interface IComponentLogger
    {
    }
}

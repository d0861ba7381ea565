// Stand-in for Crestron's SDK (Crestron Home / Device Driver SDK), written from the project's callers.
// These namespaces are imported by the callers but none of their types is used; one internal type makes each exist.

namespace Crestron.DeviceDrivers.EntityModel.Configuration.Data { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.EntityModel.Resources.Configuration.Data { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.Reflection { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.UI { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.UI.Base { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.UI.Metadata { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.Extensions { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.Extensions.Network.WebSocket.Client { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.Generic.Property { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.Generic.Feedback { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.Generic.Event { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.Generic.Attribute { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.Generic.Action { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.Sdk.Digital.Button { internal static class NamespaceMarker { } }
namespace Crestron.DeviceDrivers.SDK.Events { internal static class NamespaceMarker { } }

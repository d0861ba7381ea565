// Stand-in for Crestron's SDK (Crestron Home / Device Driver SDK), written from the project's callers.

namespace Crestron.DeviceDrivers.SDK.EntityModel.Attributes
{
    // Marks a class (or enum/struct) as an entity data type with the given type id.
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum)]
    public sealed class EntityDataTypeAttribute : System.Attribute
    {
        public string Id { get; set; }
    }

    // Marks a property as an entity property; Id defaults to the camel-cased property name.
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public sealed class EntityPropertyAttribute : System.Attribute
    {
        public string Id { get; set; }
    }
}

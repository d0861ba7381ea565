// Stand-in for Crestron's SDK (Crestron Home / Device Driver SDK), written from the project's callers.
//
// Host-facing API of a driver entity (BaseDriverEntity; ReflectedAttributeDriverEntity adds its [EntityProperty] properties):
//   string ControllerId; RaiseDefinitionChangedEvent() (nothing is kept: the host reads the entity again)
//   Properties: RegisterProperty(id, Func<object> getter), UnregisterProperty(id), PropertyDefinitions (id -> definition),
//               object GetPropertyValue(id)  (getter result; else last NotifyPropertyChanged value as DriverEntityValue; else null),
//               NotifyPropertyChanged(id, DriverEntityValue)
//   Commands:   RegisterCommand(DelegateCommandInstance), UnregisterCommand(id), ICollection<string> CommandIds,
//               GetCommand(id) (its declared Parameters and ReturnType),
//               object InvokeCommand(id, IDictionary<string, DriverEntityValue> parameters)  (KeyNotFoundException if unknown)
//   Events:     RegisterEvent(id), UnregisterEvent(id), RaiseEvent(id, object payload) -> event Action<string, object> EventRaised
//   Sub-controllers: IDictionary<string, ConfigurableDriverEntity> SubControllers (controller id -> entry, a copy)
//   Types:      EntityTypeLookup TypeLookup (filled by AddTypeReference / RemoveTypeReference)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    public class BaseDriverEntity : IDisposable
    {
        private readonly object _sync = new object();
        private readonly Dictionary<string, Func<object>> _getters = new Dictionary<string, Func<object>>();
        private readonly Dictionary<string, DriverEntityValue> _values = new Dictionary<string, DriverEntityValue>();
        private readonly Dictionary<string, DelegateCommandInstance> _commands = new Dictionary<string, DelegateCommandInstance>();
        private readonly HashSet<string> _events = new HashSet<string>();
        private readonly Dictionary<string, ConfigurableDriverEntity> _subControllers = new Dictionary<string, ConfigurableDriverEntity>();

        public BaseDriverEntity(string controllerId)
        {
            ControllerId = controllerId;
        }

        public string ControllerId { get; }

        public BatchPropertyChangeTracker PropertyChangeTracker { get; } = new BatchPropertyChangeTracker();

        public EntityTypeLookup TypeLookup { get; } = new EntityTypeLookup();

        // What each property's id was described with (range, units, available values): property id -> definition.
        public ConcurrentDictionary<string, DriverEntityPropertyDefinition> PropertyDefinitions { get; } = new ConcurrentDictionary<string, DriverEntityPropertyDefinition>();

        public event System.Action<string, object> EventRaised;

        public void RaiseDefinitionChangedEvent()
        {
        }

        // Properties

        public void RegisterProperty(string id, Func<object> getter)
        {
            lock (_sync) _getters[id] = getter;
        }

        public void UnregisterProperty(string id)
        {
            lock (_sync) { _getters.Remove(id); _values.Remove(id); PropertyDefinitions.TryRemove(id, out _); }
        }

        public object GetPropertyValue(string id)
        {
            Func<object> getter;
            lock (_sync)
            {
                if (!_getters.TryGetValue(id, out getter) || getter == null)
                    return _values.TryGetValue(id, out DriverEntityValue value) ? (object)value : null;
            }
            return getter();
        }

        public void NotifyPropertyChanged(string propertyId, DriverEntityValue value)
        {
            lock (_sync) _values[propertyId] = value;
        }

        public DriverEntityValue CreateValueForEntries<T>(IDictionary<string, T> entries)
        {
            var values = new Dictionary<string, DriverEntityValue>();
            if (entries != null)
                foreach (KeyValuePair<string, T> entry in entries) values[entry.Key] = DriverEntityValue.FromObject(entry.Value);
            return new DriverEntityValue(values);
        }

        // Commands

        public void RegisterCommand(DelegateCommandInstance command)
        {
            lock (_sync) _commands[command.Id] = command;
        }

        public void UnregisterCommand(string id)
        {
            lock (_sync) _commands.Remove(id);
        }

        public ICollection<string> CommandIds
        {
            get { lock (_sync) return _commands.Keys.ToList(); }
        }

        public DelegateCommandInstance GetCommand(string id)
        {
            lock (_sync) return _commands.TryGetValue(id, out DelegateCommandInstance command) ? command : null;
        }

        public object InvokeCommand(string id, IDictionary<string, DriverEntityValue> parameters)
        {
            DelegateCommandInstance command;
            lock (_sync)
            {
                if (!_commands.TryGetValue(id, out command))
                    throw new KeyNotFoundException("No command '" + id + "' on '" + ControllerId + "'.");
            }
            return command.Invoke(parameters);
        }

        // Events

        public void RegisterEvent(string id)
        {
            lock (_sync) _events.Add(id);
        }

        public void UnregisterEvent(string id)
        {
            lock (_sync) _events.Remove(id);
        }

        public void RaiseEvent(string id, object payload) => EventRaised?.Invoke(id, payload);

        // Sub-controllers and types

        public IDictionary<string, ConfigurableDriverEntity> SubControllers
        {
            get { lock (_sync) return new Dictionary<string, ConfigurableDriverEntity>(_subControllers); }
        }

        protected void UpdateSubControllers(IEnumerable<ConfigurableDriverEntity> added, IEnumerable<string> removed)
        {
            lock (_sync)
            {
                foreach (string id in removed ?? Enumerable.Empty<string>()) _subControllers.Remove(id);
                foreach (ConfigurableDriverEntity entity in added ?? Enumerable.Empty<ConfigurableDriverEntity>())
                    if (entity?.ControllerId != null) _subControllers[entity.ControllerId] = entity;
            }
        }

        public void AddTypeReference(string typeId, EntityTypeInstance type) => TypeLookup.Add(typeId, type);

        public void RemoveTypeReference(string typeId) => TypeLookup.Remove(typeId);

        public virtual void Dispose()
        {
        }
    }

    // Registers the [EntityProperty] properties of the concrete class as properties (read when asked).
    public class ReflectedAttributeDriverEntity : BaseDriverEntity
    {
        public ReflectedAttributeDriverEntity(string controllerId) : base(controllerId)
        {
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                EntityPropertyAttribute attribute = property.GetCustomAttribute<EntityPropertyAttribute>(true);
                if (attribute == null || !property.CanRead || property.GetIndexParameters().Length > 0) continue;
                RegisterProperty(attribute.Id ?? DriverEntityValue.CamelCase(property.Name), () => property.GetValue(this));
            }
        }
    }

    // A batch of property changes; here each change is kept at once, so a batch has nothing to do when it ends.
    public class BatchPropertyChangeTracker
    {
        public IDisposable StartBatchedUpdate() => StartBatchedUpdate(true);

        public IDisposable StartBatchedUpdate(bool notify) => new Batch();

        private sealed class Batch : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }

    // A sub-controller entry handed to UpdateSubControllers.
    public class ConfigurableDriverEntity
    {
        public ConfigurableDriverEntity(string controllerId, BaseDriverEntity entity, DataDrivenConfigurationController configurationController = null)
        {
            ControllerId = controllerId;
            Entity = entity;
            ConfigurationController = configurationController;
        }

        public string ControllerId { get; }

        public BaseDriverEntity Entity { get; }

        public DataDrivenConfigurationController ConfigurationController { get; }
    }

    // A command: id, the delegate that runs it, and the parameters and result type it declares.
    public class DelegateCommandInstance
    {
        private readonly Func<IDictionary<string, DriverEntityValue>, object> _handler;

        public DelegateCommandInstance(string id, Func<IDictionary<string, DriverEntityValue>, object> handler,
            IDictionary<string, DriverEntityPropertyDefinition> parameters = null, Type returnType = null)
        {
            Id = id;
            _handler = handler;
            Parameters = parameters ?? new Dictionary<string, DriverEntityPropertyDefinition>();
            ReturnType = returnType;
        }

        public string Id { get; }

        public IDictionary<string, DriverEntityPropertyDefinition> Parameters { get; }

        public Type ReturnType { get; }

        public object Invoke(IDictionary<string, DriverEntityValue> parameters) =>
            _handler?.Invoke(parameters ?? new Dictionary<string, DriverEntityValue>());
    }

    // Converts between objects and values for one entity data type (the driver's subclass does the work).
    public abstract class EntityTypeInstance
    {
        protected EntityTypeInstance(DriverEntityTypeDefinition definition)
        {
        }

        public abstract Type CorrespondingType { get; }

        public abstract DriverEntityValue ToValue(object o, EntityTypeLookup typeLookup);

        public abstract object InstanceFromValue(DriverEntityValue value, EntityTypeLookup typeLookup);

        public abstract object InstanceDictionaryFromValueDictionary(IDictionary<string, DriverEntityValue> value, EntityTypeLookup typeLookup);

        public abstract object InstanceCollectionFromValueCollection(ICollection<DriverEntityValue> value, EntityTypeLookup typeLookup);
    }

    // Type id -> EntityTypeInstance.
    public class EntityTypeLookup
    {
        private readonly Dictionary<string, EntityTypeInstance> _types = new Dictionary<string, EntityTypeInstance>();

        public void Add(string typeId, EntityTypeInstance type)
        {
            lock (_types) _types[typeId] = type;
        }

        public void Remove(string typeId)
        {
            lock (_types) _types.Remove(typeId);
        }

        public EntityTypeInstance Find(string typeId)
        {
            lock (_types) return typeId != null && _types.TryGetValue(typeId, out EntityTypeInstance type) ? type : null;
        }
    }
}

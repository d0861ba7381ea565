/*
 * Recording device models and a licensed owner for the camera, shower, snow-melt and mount tests.
 * Each model setter appends a formatted line to one static list, so a test clears it, drives
 * commands and compares the whole list in order. SubDeviceOwner.start builds the adapter,
 * establishes its attributes and properties, links it, then applies initial values. That apply
 * runs through the ApplyConfigurationItems override, which finishes setup: retrieve attributes,
 * establish actions and events, initialize, end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Extension;
using Act = Crestron.DeviceDrivers.SDK.EntityModel.DataDrivenConfigurationController.ApplyConfigurationAction;

namespace SOLNOTEC.SDK.Fenverel.LinkIT.Tests
{
    /// <summary>The model calls CameraShowerSnowMeltMountTests expects, in order.</summary>
    static class ModelCalls
    {
        /// <summary>
        /// Static and shared by every recording model, so it carries over between tests unless
        /// cleared; start() clears it. Every access locks, so seen() returns a consistent snapshot
        /// while setters may be adding.
        /// </summary>
        static readonly List<string> calls = new List<string>();
        public static void add(string s) { lock (calls) calls.Add(s); }
        public static string[] seen() { lock (calls) return calls.ToArray(); }
        public static void clear() { lock (calls) calls.Clear(); }
    }

    // Device models recording their setter calls.
    sealed class RecordingCamera : SOLNOTECCameraDevice
    {
        /// <summary>
        /// Incremented atomically because polling calls this while the test reads the count.
        /// </summary>
        public int polls;
        public override void pollingUpdate() => Interlocked.Increment(ref polls);
        /// <summary>
        /// Produces lines such as "move left 0.3 0.3", which the tests compare as plain strings.
        /// </summary>
        public override void setMove(SOLNOTECCameraMove m, double p, double t) => ModelCalls.add($"move {m} {p} {t}");
        public override void setMoveStop(SOLNOTECCameraMove m) => ModelCalls.add($"stop {m}");
        public override void setOrientation(double? p, double? t, double ps, double ts) => ModelCalls.add($"orient {p} {t}");
        public override void setZoom(double l, double? s) => ModelCalls.add($"zoom {l}");
        public override void setFocus(double l) => ModelCalls.add($"focus {l}");
        public override void setBrightness(double l) => ModelCalls.add($"bright {l}");
        public override void setPrivacy(bool e) => ModelCalls.add($"privacy {e}");
        public override void setPower(bool on) => ModelCalls.add($"power {on}");
        public override void setPresetRecall(int p) => ModelCalls.add($"recall {p}");
        public override void setPresetSave(int p) => ModelCalls.add($"save {p}");
    }

    /// <summary>
    /// Shower setters record the preset index, off, and the target temperature exactly as the
    /// adapter passes them.
    /// </summary>
    sealed class RecordingShower : SOLNOTECShowerDevice
    {
        public override void setOn(int preset) => ModelCalls.add($"on {preset}");
        public override void setOff() => ModelCalls.add("off");
        public override void setTargetTemp(double temp) => ModelCalls.add($"target {temp}");
    }

    sealed class RecordingSnowMelt : SOLNOTECSnowMeltDevice
    {
        public override void setStart() => ModelCalls.add("start");
        public override void setStop() => ModelCalls.add("stop");
        public override void setMeltGroup(int group) => ModelCalls.add($"group {group}");
    }

    /// <summary>
    /// Mount setters record jog, stop, home, position as "position elevation azimuth", and preset
    /// recall and save numbers.
    /// </summary>
    sealed class RecordingMount : SOLNOTECMountDevice
    {
        public override void setJogUp() => ModelCalls.add("up");
        public override void setJogRight() => ModelCalls.add("right");
        public override void setStop() => ModelCalls.add("stop");
        public override void setHome() => ModelCalls.add("home");
        public override void setPosition(double elev, double azim) => ModelCalls.add($"position {elev} {azim}");
        public override void setPresetRecall(int preset) => ModelCalls.add($"recall {preset}");
        public override void setPresetSave(int preset) => ModelCalls.add($"save {preset}");
    }

    /// <summary>A caller's own licensed sub-device for CameraShowerSnowMeltMountTests: it runs its adapter as a paired device does and records the events raised.</summary>
    sealed class SubDeviceOwner : TestOwner
    {
        /// <summary>
        /// Assigned by start() right after construction. The overrides below dereference it, so no
        /// apply or update may run before start() sets it.
        /// </summary>
        public ICPLLCDevice adapter;
        public readonly List<string> events = new List<string>();

        SubDeviceOwner(string data, SOLNOTECBaseDevice device) : base(data, "sub")
        {
            // The owner acts as a device and is licensed from the start; each raised event id is
            // appended to events in raise order.
            Device = device; Settings.isDevice = true; isLicensed = true;
            EventRaised += (id, _) => events.Add(id);
        }

        /// <summary>Creates the adapter, establishes its attributes and properties, links it and applies <paramref name="values"/> through the controller.</summary>
        public static SubDeviceOwner start(string data, SOLNOTECBaseDevice device, Func<SubDeviceOwner, ICPLLCDevice> create, IDictionary<string, DriverEntityValue?> values)
        {
            // Clearing first leaves only this device's calls in the shared list.
            ModelCalls.clear();
            var o = new SubDeviceOwner(data, device);
            o.adapter = create(o);
            // The owner's ApplyConfigurationItems is the apply callback given to the adapter's
            // attributes.
            o.adapter.establishAttributes(o.ApplyConfigurationItems);
            (o.adapter as ICPLLCDeviceExtension)?.establishProperties();
            o.adapter.Link();
            // The initial apply runs the override below and completes the adapter's setup.
            o.ConfigurationController.ApplyValues(Act.Initial, "step", values);
            return o;
        }

        protected override ConfigurationItemErrors ApplyConfigurationItems(Act action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            // The base call stores the values first, so RetrieveAttributes reads the applied ones;
            // then actions and events are established, initialization runs and onEnd closes the
            // step.
            base.ApplyConfigurationItems(action, stepId, values);
            adapter.RetrieveAttributes();
            (adapter as ICPLLCDeviceExtension)?.establishActions();
            (adapter as ICPLLCDeviceExtension)?.establishEvents();
            adapter.handleInitialization();
            onEnd();
            return handleApplyConfigurationItemsReturn();
        }

        /// <summary>
        /// Extension steps are skipped when the adapter lacks the extension interface.
        /// </summary>
        public override void onInitialize() => (adapter as ICPLLCDeviceExtension)?.updateUIInitialize();

        public override void onUpdate() => adapter.update();

        /// <summary>
        /// Each (name, value) pair is converted with DriverEntityValue.FromObject, e.g.
        /// run("moveLeft", ("speed", 0.3)) sends { speed: 0.3 }. A repeated name makes ToDictionary
        /// throw.
        /// </summary>
        public object run(string command, params (string, object)[] args) => InvokeCommand(command, args.ToDictionary(a => a.Item1, a => DriverEntityValue.FromObject(a.Item2)));

        /// <summary>
        /// Reads a published property by id, e.g. o["panPosition"].
        /// </summary>
        public object this[string property] => GetPropertyValue(property);
    }
}

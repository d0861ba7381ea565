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
    /// <summary>The model calls FamilyPart3Tests expects, in order.</summary>
    static class Part3Calls
    {
        static readonly List<string> calls = new List<string>();
        public static void add(string s) { lock (calls) calls.Add(s); }
        public static string[] seen() { lock (calls) return calls.ToArray(); }
        public static void clear() { lock (calls) calls.Clear(); }
    }

    // Device models recording their setter calls.
    sealed class Part3Camera : SOLNOTECCameraDevice
    {
        public int polls;
        public override void pollingUpdate() => Interlocked.Increment(ref polls);
        public override void setMove(SOLNOTECCameraMove m, double p, double t) => Part3Calls.add($"move {m} {p} {t}");
        public override void setMoveStop(SOLNOTECCameraMove m) => Part3Calls.add($"stop {m}");
        public override void setOrientation(double? p, double? t, double ps, double ts) => Part3Calls.add($"orient {p} {t}");
        public override void setZoom(double l, double? s) => Part3Calls.add($"zoom {l}");
        public override void setFocus(double l) => Part3Calls.add($"focus {l}");
        public override void setBrightness(double l) => Part3Calls.add($"bright {l}");
        public override void setPrivacy(bool e) => Part3Calls.add($"privacy {e}");
        public override void setPower(bool on) => Part3Calls.add($"power {on}");
        public override void setPresetRecall(int p) => Part3Calls.add($"recall {p}");
        public override void setPresetSave(int p) => Part3Calls.add($"save {p}");
    }

    sealed class Part3Shower : SOLNOTECShowerDevice
    {
        public override void setOn(int preset) => Part3Calls.add($"on {preset}");
        public override void setOff() => Part3Calls.add("off");
        public override void setTargetTemp(double temp) => Part3Calls.add($"target {temp}");
    }

    sealed class Part3SnowMelt : SOLNOTECSnowMeltDevice
    {
        public override void setStart() => Part3Calls.add("start");
        public override void setStop() => Part3Calls.add("stop");
        public override void setMeltGroup(int group) => Part3Calls.add($"group {group}");
    }

    sealed class Part3Mount : SOLNOTECMountDevice
    {
        public override void setJogUp() => Part3Calls.add("up");
        public override void setJogRight() => Part3Calls.add("right");
        public override void setStop() => Part3Calls.add("stop");
        public override void setHome() => Part3Calls.add("home");
        public override void setPosition(double elev, double azim) => Part3Calls.add($"position {elev} {azim}");
        public override void setPresetRecall(int preset) => Part3Calls.add($"recall {preset}");
        public override void setPresetSave(int preset) => Part3Calls.add($"save {preset}");
    }

    /// <summary>A caller's own licensed sub-device for FamilyPart3Tests: it runs its adapter as a paired device does and records the events raised.</summary>
    sealed class Part3Owner : TestOwner
    {
        public ICPLLCDevice adapter;
        public readonly List<string> events = new List<string>();

        Part3Owner(string data, SOLNOTECBaseDevice device) : base(data, "part3")
        {
            Device = device; Settings.isDevice = true; isLicensed = true;
            EventRaised += (id, _) => events.Add(id);
        }

        /// <summary>Creates the adapter, establishes its attributes and properties, links it and applies <paramref name="values"/> through the controller.</summary>
        public static Part3Owner start(string data, SOLNOTECBaseDevice device, Func<Part3Owner, ICPLLCDevice> create, IDictionary<string, DriverEntityValue?> values)
        {
            Part3Calls.clear();
            var o = new Part3Owner(data, device);
            o.adapter = create(o);
            o.adapter.establishAttributes(o.ApplyConfigurationItems);
            (o.adapter as ICPLLCDeviceExtension)?.establishProperties();
            o.adapter.Link();
            o.ConfigurationController.ApplyValues(Act.Initial, "step", values);
            return o;
        }

        protected override ConfigurationItemErrors ApplyConfigurationItems(Act action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            base.ApplyConfigurationItems(action, stepId, values);
            adapter.RetrieveAttributes();
            (adapter as ICPLLCDeviceExtension)?.establishActions();
            (adapter as ICPLLCDeviceExtension)?.establishEvents();
            adapter.handleInitialization();
            onEnd();
            return handleApplyConfigurationItemsReturn();
        }

        public override void onInitialize() => (adapter as ICPLLCDeviceExtension)?.updateUIInitialize();

        public override void onUpdate() => adapter.update();

        public object run(string command, params (string, object)[] args) => InvokeCommand(command, args.ToDictionary(a => a.Item1, a => DriverEntityValue.FromObject(a.Item2)));

        public object this[string property] => GetPropertyValue(property);
    }
}

/*
 * Pairs light, lock, HVAC and relay-list device models with a test Host platform and drives each
 * one through the entity interface: commands by id, properties by name, raised events and Update.
 * The device subclasses override their outgoing calls to append a line to the static calls log, so
 * each test can assert the exact calls and their order. The constructor clears calls because xUnit
 * builds a new instance per test, and the shared collection keeps these tests from running at the
 * same time. start licenses a sub-device, subscribes to its events and applies its steps. wait
 * polls for effects that land later, such as transitions, lock events and relay switching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.SDK.Platform;
using SOLNOTEC.SDK.Platform.Interfaces;
using Xunit;
using static Crestron.DeviceDrivers.SDK.EntityModel.DataDrivenConfigurationController;

namespace SOLNOTEC.SDK.Fenverel.LinkIT.Tests
{
    /// <summary>Light, lock, HVAC and its overview, relay list, each paired by a platform that hands in its own device model.</summary>
    [Collection("SOLNOTECFile.Root")]
    public class LightLockHvacRelayTests : TempRoot
    {
        sealed class Host : CPLLCSDKPlatform
        {
            /// <summary>
            /// Sets useHVACOverview and builds the configuration, a Setup step holding the
            /// temperature scale field, before the controller is established. A given scale is
            /// applied to Setup afterwards, so a host built without one never applies any.
            /// </summary>
            public Host(string data, bool overview = false, string scale = null) : base(new DriverControllerCreationArgs(data), new DriverImplementationResources(), new SOLNOTECBaseDevice(), "P2", "P2")
            {
                useHVACOverview = overview;
                configuration = new CPLLCIO(ConfigurationControllerArgs, attributes);
                configuration.addStep("Setup");
                configuration.addTempScale(false);
                establishController();
                if (scale != null) ConfigurationController.ApplyValues(ApplyConfigurationAction.apply, "Setup", values((fieldKeys.ff_temperatureScale, scale)));
            }

            /// <summary>
            /// Establishes the pairing, runs onEnd and returns the sub-controller filed under the
            /// paired extension's ControllerId, which start then configures.
            /// </summary>
            public ConfigurableDriverEntity pair(CPLLCSDKPlatformExtension paired, SOLNOTECBaseDevice device) { establishPairedDevice(paired, device, paired.UxCategory); onEnd(); return SubControllers[paired.ControllerId]; }

            public ConfigurableDriverEntity overview => SubControllers[hvacOverview.ControllerId];

            public void updated(CPLLCHVACDevice device) => hvacOverview.update(device); // onUpdate's overview step, without its platform licence gate
        }

        /// <summary>
        /// Static so the device subclasses, which hold no reference to the test instance, can log
        /// into it through log.
        /// </summary>
        static readonly List<string> calls = new List<string>();
        readonly List<string> events = new List<string>();

        public LightLockHvacRelayTests() { calls.Clear(); }

        static void log(string s) { lock (calls) calls.Add(s); }

        /// <summary>
        /// Wraps each (key, value) pair with DriverEntityValue.FromObject; a repeated key makes
        /// ToDictionary throw.
        /// </summary>
        static Dictionary<string, DriverEntityValue?> values(params (string key, object value)[] p) => p.ToDictionary(x => x.key, x => (DriverEntityValue?)DriverEntityValue.FromObject(x.value));

        /// <summary>Licenses the sub-device (or not), watches its events, applies its steps as the host does.</summary>
        BaseDriverEntity start(ConfigurableDriverEntity sub, bool licensed, params (string, object)[] p)
        {
            ((ICPLLCOwner)sub.Entity).isLicensed = licensed;
            // Event ids are collected under a lock, since tests read the list after waiting on
            // effects that land later.
            sub.Entity.EventRaised += (id, label) => { lock (events) events.Add(id); };
            // Every step gets the same value set, and a non-null result from ApplyValues fails the
            // test at this point.
            foreach (var step in sub.ConfigurationController.Args.Definition.Steps)
                Assert.Null(sub.ConfigurationController.ApplyValues(ApplyConfigurationAction.apply, step.Id, values(p)));
            return sub.Entity;
        }

        /// <summary>
        /// Unwraps the nullable values, because InvokeCommand takes plain DriverEntityValue
        /// entries.
        /// </summary>
        static object run(BaseDriverEntity e, string id, params (string, object)[] p) => e.InvokeCommand(id, values(p).ToDictionary(x => x.Key, x => x.Value.Value));

        static object get(BaseDriverEntity e, string id) => e.GetPropertyValue(id);

        static void update(BaseDriverEntity e) => ((IPlatformExtension)e).Update();

        /// <summary>
        /// Polls at most 150 times at 20 ms, about 3 s, and asserts nothing itself; a timeout shows
        /// up as a failed assertion in the caller.
        /// </summary>
        static void wait(Func<bool> done) { for (int i = 0; i < 150 && !done(); i++) Thread.Sleep(20); }

        /// <summary>
        /// setOn and setOff also change isOn so that IsOn follows; the other overrides only log,
        /// with the values of the members they would send.
        /// </summary>
        sealed class Light : SOLNOTECLightDevice
        {
            public override void setOn() { log("on"); isOn = true; }
            public override void setOff() { log("off"); isOn = false; }
            public override void setI() => log($"I {I} {TT}");
            public override void setIntUp() => log("intUp");
            public override void setIntStop() => log("intStop");
            public override void setT() => log($"T {T}");
            public override void setCCTUp() => log("cctUp");
            public override void setCCTStop() => log("cctStop");
            public override void setH() => log($"H {H}");
            public override void setS() => log($"S {S}");
            public override void pollingUpdate() => log("poll");
        }

        [Fact]
        public void Light_commands_state_transition_polling_and_licence()
        {
            using var host = new Host(root);
            var model = new Light { ID = "l1", isDimmable = true, isColor = true, isCCT = true, hasIntRamp = true, hasCCTRamp = true, hasPolling = true };
            // The polling interval arrives as a step value, and the model holds 90 right after
            // start.
            var e = start(host.pair(new CPLLCSDKPairedLight(host, model), model), true, (fieldKeys.ff_pollingSeconds, 90));
            Assert.Equal(90, model.pollingSeconds);
            model.isOn = true; model.I = 0.4; model.T = 4000;
            // State set on the model reaches the entity's properties only through Update.
            update(e);
            Assert.Equal((0.4, 4000L, LightTunableTuningMode.White), (get(e, "Intensity"), get(e, "ColorCct"), get(e, "TuningMode")));

            // Sets a 0.8 target over 300: the transition property records target 0.8, duration 300
            // and start 0.4, the intensity before the command, and it clears once the move ends.
            run(e, "SetIntensityAction", ("value", 0.8), ("transition", 300));
            var t = (LevelTransition)get(e, "IntensityTransition");
            Assert.Equal((0.8, 300L, 0.4), (t.Target, t.Duration, t.Start));
            wait(() => get(e, "IntensityTransition") == null);
            Assert.Null(get(e, "IntensityTransition"));
            // Each up or down action takes a function. ramp and stop map to the ramp and stop
            // calls, while a CCT step moves T by 100, from 4000 to 4100, which is the fifth logged
            // call.
            foreach (var (id, f) in new[] { ("IntensityUpAction", "ramp"), ("IntensityDownAction", "stop"), ("ColorCctUpAction", "step"), ("ColorCctUpAction", "ramp"), ("ColorCctDownAction", "stop") })
                run(e, id, ("function", f));
            run(e, "SetHueAction", ("value", 0.25));
            run(e, "SetSaturationAction", ("value", 0.3));
            // Setting hue and saturation switches the tuning mode to Color.
            Assert.Equal((0.25, 0.3, LightTunableTuningMode.Color), (get(e, "Hue"), get(e, "Saturation"), get(e, "TuningMode")));
            // Off also reports intensity 0.0.
            run(e, "Services.Off");
            Assert.Equal((false, 0.0), (get(e, "IsOn"), get(e, "Intensity")));

            ((IPlatformExtension)e).onLicenseStateChanged(false);
            // While the licence state is false, On makes no device call and LicenseState reads
            // false; once it is true, the same command logs "on".
            run(e, "Services.On");
            Assert.Equal(false, get(e, "LicenseState"));
            ((IPlatformExtension)e).onLicenseStateChanged(true);
            run(e, "Services.On");
            // One poll has run before the first command, so "poll" leads the log.
            Assert.Equal(new[] { "poll", "I 0.8 300", "intUp", "intStop", "T 4100", "cctUp", "cctStop", "H 0.25", "S 0.3", "off", "on" }, calls);
            // Availability, like other state, reaches the properties through Update.
            model.isAvailable = false;
            update(e);
            Assert.Equal(false, get(e, "IsAvailable"));
            e.Dispose();                                             // its polling
        }

        sealed class Lock : SOLNOTECLockDevice
        {
            /// <summary>
            /// Unlock clears isOn so the model reads unlocked; privacy mode only logs.
            /// </summary>
            public override void setUnlock() { log("unlock"); isOn = false; }
            public override void setPrivacyMode(bool on) => log("privacy " + on);
        }

        [Fact]
        public void Lock_error_codes_state_lock_events_and_triggered_events()
        {
            using var host = new Host(root);
            var model = new Lock { ID = "k1", isOn = true, hasTracking = true, hasPrivacyMode = true, hasDoorbell = true };
            model.users.Add(new SOLNOTECLockUser { id = "u7", name = "Ann" });
            var e = start(host.pair(new CPLLCSDKPairedLock(host, model), model), true);
            // Reads the last lock event's type, null before any event, paired with the lock state.
            Func<(LockEventType?, object)> state = () => (((LockEvent)get(e, "LastLockEvent"))?.EventType, get(e, "LockState"));

            // The command returns Success at once, and the UnlockedRemotely event comes later,
            // hence the wait.
            Assert.Equal(LockErrorCode.Success, run(e, "UnlockAction"));
            wait(() => state().Item1 != null);
            Assert.Equal((LockEventType.UnlockedRemotely, LockState.Unlocked), state());
            Assert.Equal(LockErrorCode.Success, run(e, "SetPrivacyModeEnabledAction", ("enabled", true)));
            Assert.Equal(true, get(e, "PrivacyModeEnabled"));
            model.isOn = true;                                   // locked at the door
            update(e);
            // A lock seen through Update, not commanded, yields a Locked event.
            Assert.Equal((LockEventType.Locked, LockState.Locked), state());
            model.isJammed = true;
            update(e);
            // isJammed with isOn still true shows as Jammed.
            Assert.Equal(LockState.Jammed, state().Item2);
            model.isAvailable = false;
            update(e);
            // With the device unavailable, the command returns Failure and makes no call, which is
            // why calls ends with only two entries.
            Assert.Equal(LockErrorCode.Failure, run(e, "UnlockAction"));

            // Trigger takes a user id or an event name: the known user u7 and RequestToExitEvent
            // each raise their event, while an unknown name raises nothing.
            foreach (string user in new[] { "u7", "RequestToExitEvent", "nobody" }) ((IPlatformExtension)e).Trigger(user);
            Assert.Equal(new[] { "u7", "RequestToExitEvent" }, events);
            Assert.Equal(new[] { "unlock", "privacy True" }, calls);
        }

        sealed class Hvac : CPLLCHVACDevice
        {
            public override void sendModeCommand(string m) => log("mode " + m);
            public override void sendFanCommand(string m) => log("fan " + m);
            public override void sendSwingCommand(string m) => log("swing " + m);
            public override void sendSmartCommand(string m) => log("smart " + m);
            public override void setHeatTemp(double t) => log("heat " + t);
            public override void setCoolTemp(double t) => log("cool " + t);
            public override void setAutoTemp(double t) => log("auto " + t);
            public override void setSlabOn(bool on) => log("slab " + on);
            public override void setSlabTemp(double t) => log("slab " + t);
        }

        /// <summary>
        /// Every setpoint range runs from 10 to 30 in steps of 0.5, around the given value.
        /// </summary>
        static SOLNOTECRange range(double value) => new SOLNOTECRange { min = 10, max = 30, step = 0.5, value = value };

        static Dictionary<string, string> modes(params string[] m) => m.ToDictionary(x => x);

        /// <summary>
        /// Each thermostat starts in Celsius, in heat mode at 19, with heat, cool and auto
        /// setpoints of 20, 24 and 22 and four modes.
        /// </summary>
        static Hvac hvac(string id) => new Hvac
        {
            ID = id, Name = "Hall " + id, isCentigrade = true, hasThermostat = true, hasHumidity = true, hasSlabSwitch = true, hasFloorTemp = true, currentTemp = 19, currentMode = "heat",
            heat = range(20), cool = range(24), auto = range(22), modes = modes("off", "heat", "cool", "auto"), fanModes = modes("high"), swingModes = modes("on"), smartModes = modes("eco")
        };

        [Fact]
        public void Hvac_modes_setpoints_in_C_and_F_updates_and_mode_events()
        {
            using var host = new Host(root);
            var model = hvac("t1");
            // Started unlicensed, so the mode command is refused without a device call.
            var e = start(host.pair(new CPLLCSDKPairedHVAC(host, model), model), false);
            run(e, "ddMode41.set", ("Mode", "cool"));
            Assert.Empty(calls);

            ((ICPLLCOwner)e).isLicensed = true;
            // One command per control, sent in the order their log lines appear in the final
            // assertion.
            foreach (var (id, k, v) in new (string, string, object)[] { ("ddMode41.set", "Mode", "cool"), ("setddFan42.value", "value", "high"), ("ddSwing43.set", "Swing", "on"),
                ("setddSmart44.value", "value", "turbo"), ("ddSmart44.set", "Smart", "eco"), ("set$CP%TH40$", "value", 23.5), ("set$HP%TH40$", "value", 25.0), ("settsSlab44.value", "value", true) })
                run(e, id, (k, v));                                  // turbo: not a choice; heat setpoint: not in cool mode
            // After the refused heat setpoint, heat still reads 20 while cool took 23.5, and the
            // status text shows the mode capitalised.
            Assert.Equal((20.0, 23.5, "Cool"), (get(e, "$HP%TH40$"), get(e, "$CP%TH40$"), get(e, "p_statusOutput")));

            // Once Update brings the model into auto mode, the auto setpoint is accepted and logs
            // "auto 21.5".
            model.currentMode = "auto"; model.humidity = 51; model.floorTemp = 26;
            update(e);
            run(e, "set$AP%TH40$", ("value", 21.5));
            // Humidity and floor temperature appear as text lines, the floor value with its C
            // unit.
            Assert.Equal(("auto", "Humidity: 51%", "Temp: 26 C"), (get(e, "ddMode41.value"), get(e, "txtHumidity41.line1"), get(e, "txtFloor42.line1")));
            // One mode event per change of mode: heat to cool, then cool to auto.
            Assert.Equal(new[] { "HVAC40 - HVAC Mode - 2", "HVAC40 - HVAC Mode - 3" }, events.Where(x => x.Contains("Mode -")));

            // A second host with the scale set to fahrenheit shares the same root and the static
            // log. Its values show as whole Fahrenheit numbers: heat 20 °C is 68, cool 24 °C is
            // 75.2 shown as 75, current 19 °C is 66.2 shown as 66, and slab 25 °C is 77.
            using var fahrenheit = new Host(root, scale: "fahrenheit");
            var c = hvac("t2");
            c.hasSlab = true; c.slab = new SOLNOTECRange { min = 15, max = 35, step = 0.5, value = 25 };
            var f = start(fahrenheit.pair(new CPLLCSDKPairedHVAC(fahrenheit, c), c), true);
            Assert.Equal((68L, 75L, 66L, 77L), (get(f, "$HP%TH40$"), get(f, "$CP%TH40$"), get(f, "$CT%TH40$"), get(f, "rlSlab44.value")));
            // Fahrenheit input goes back to Celsius on a 0.5 step: 72 °F is 22.2 °C and is sent as
            // 22, and 80 °F is 26.7 °C and is sent as 26.5. The heat setpoint is taken because
            // this thermostat is still in heat mode.
            run(f, "set$HP%TH40$", ("value", 72));
            run(f, "setrlSlab44.value", ("value", 80L));
            Assert.Equal(new[] { "mode cool", "fan high", "swing on", "smart eco", "cool 23.5", "slab True", "auto 21.5", "heat 22", "slab 26.5" }, calls);
        }

        [Fact]
        public void Hvac_overview_is_one_tile_listing_and_following_the_thermostats()
        {
            // With overview on, the tile is a sub-controller of its own, next to each thermostat.
            using var host = new Host(root, overview: true);
            Hvac a = hvac("a"), b = hvac("b");
            host.pair(new CPLLCSDKPairedHVAC(host, a), a);
            var o = start(host.overview, true);
            host.pair(new CPLLCSDKPairedHVAC(host, b), b);           // after the tile is configured
            // Two thermostats plus the tile, and the tile lists both, so a thermostat paired after
            // the tile was configured still joins it.
            Assert.Equal(3, host.SubControllers.Count);
            Assert.Equal(("Hall a", "Hall b", "2 Thermostats"), (get(o, "hvacName1"), get(o, "hvacName2"), get(o, "p_statusOutput")));

            a.currentMode = "cool";
            // The host's updated call feeds one thermostat's state to the tile.
            host.updated(a);
            // The controls are numbered per thermostat: status 100 follows a, the first paired,
            // while ddMode1101 and status 101 address b. Setting b to off logs one mode command
            // and shows Off.
            run(o, "ddMode1101.set", ("Mode", "off"));
            Assert.Equal(("Cool", "Off"), (get(o, "sbtnHVACOverview100.status"), get(o, "sbtnHVACOverview101.status")));
            Assert.Equal(new[] { "mode off" }, calls);
        }

        sealed class Relay : SOLNOTECRelayDevice
        {
            public override void setOn() { log(Name + " on"); isOn = true; }
            public override void setOff() { log(Name + " off"); isOn = false; }
        }

        [Fact]
        public void Relay_list_switches_named_relays_heat_and_cool_relays_follow_the_sensor()
        {
            using var host = new Host(root);
            var device = new SOLNOTECBaseDevice { ID = "rl" };
            Hvac sensor = hvac("s");
            // Four relay slots labelled Relay follow sensor, and a relay is attached to each slot,
            // index 0 to 3, after pairing.
            var paired = new CPLLCSDKPairedListRelays(host, device, "Relay", 4, sensor);
            var sub = host.pair(paired, device);
            for (int i = 0; i < 4; i++) paired.setRelay(i, new Relay { Name = "R" + i });
            // The steps name relay1 Pump and relay3 Fan, enable mode switching, and pick relay 2
            // for low and relay 4 for high. One is written as "Relay 2" and the other as a bare
            // "4", and both forms resolve.
            var e = start(sub, true, ("relay1", "Pump"), ("relay3", "Fan"), ("modeIsEnabled", true), ("modeLowRelay", "Relay 2"), ("modeHighRelay", "4"));

            // Names match without regard to case, so pump switches the relay named Pump, R0.
            run(e, "relayOn", ("relay", "pump"));
            wait(() => calls.Count == 2);                            // and the heat relay: 19 °C is below 20 °C
            // Toggling Fan, R2, which is off, switches it on and raises cr3.
            run(e, "relayToggle", ("relay", "Fan"));
            wait(() => calls.Count == 3 && events.Contains("cr3"));
            run(e, "settsRelay100.value", ("value", false));         // the page's toggle of the first named relay
            wait(() => calls.Count == 4 && events.Contains("co1"));
            // In cool mode at 25, above the cool setpoint of 24, the heat relay R1 goes off and
            // the cool relay R3 goes on.
            sensor.currentMode = "cool"; sensor.currentTemp = 25;
            update(e);
            Assert.Equal(new[] { "R0 on", "R1 on", "R2 on", "R0 off", "R1 off", "R3 on" }, calls);
            // The mode relays take fixed labels on tsRelay101 and tsRelay103, the toggles of the
            // second and fourth relays.
            Assert.Equal(("Heat Relay", "Cool Relay"), (get(e, "tsRelay101.label"), get(e, "tsRelay103.label")));
            // Each event id lines up with a switch in calls, numbered from 1: cr with a relay
            // going on and co with one going off, so R0 on raises cr1 and R3 on raises cr4.
            Assert.Equal(new[] { "cr1", "cr2", "cr3", "co1", "co2", "cr4" }, events.Where(x => x.Length == 3));
        }

        [Fact]
        public void Relay_list_without_relays_all_on_all_off_and_standby()
        {
            // The list runs on a bare owner that is enabled and licensed, with enable/disable off
            // and no relay devices attached.
            var owner = new TestOwner(root, "local") { isEnabled = true, isLicensed = true, Settings = { hasEnableDisable = false } };
            var list = new CPLLCSDKDeviceListRelays(owner, new SOLNOTECBaseDevice(), "Valve", 2) { hasStandby = true };
            list.List.hasAll = true;
            list.establishProperties();
            list.Link();
            // Subscribed before the names are set and the actions established, so every event from
            // here on is recorded.
            owner.EventRaised += (id, label) => events.Add(id);
            list.setDeviceName(0, "North");                          // names from the device, no configuration
            list.setDeviceName(1, "South");
            list.RetrieveAttributes();
            list.establishActions();
            list.establishEvents();

            // All on switches both entries: the second reads on and the status counts 2 of 2.
            run(owner, "valveAllOn");
            Assert.Equal((true, "2 / 2 Close"), (list.List.isOn(1), get(owner, "p_statusOutput")));
            run(owner, "valveAllOff");
            // Turning standby on makes the status read Standby and raises Standby On after the two
            // off events.
            run(owner, "settsStandbyMode90.value", ("value", true));
            Assert.Equal(("Standby", true), (get(owner, "p_statusOutput"), list.isStandby));
            Assert.Equal(new[] { "cr1", "cr2", "co1", "co2", "Standby On" }, events);
            Assert.Equal(CPLLCSDKExtensionUIListRelays.cMaximum, new CPLLCSDKDeviceListRelays(owner, new SOLNOTECBaseDevice(), "Valve", -1).List.getCount()); // -1: the default
        }
    }
}

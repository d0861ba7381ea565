/*
 * Pairs device models to a test platform and drives each paired entity through commands,
 * configuration steps, licence changes and updates. Every model setter appends to one static calls
 * list, cleared in the constructor. Each entity's raised event ids go to the raised list, so the
 * asserts check order as well as content. The interlock and event-list tests skip the platform:
 * they configure adapters on a TestOwner in the order a paired class uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using Values = System.Collections.Generic.Dictionary<string, Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValue?>;

namespace SOLNOTEC.SDK.Fenverel.LinkIT.Tests;

/// <summary>Entry, sensor, input, fan, fireplace, buttons, interlock and event list: each family run as a platform (or an owner) drives it.</summary>
[Collection("SOLNOTECFile.Root")]
public class EntrySensorFanButtonTests : TempRoot, IDisposable
{
    /// <summary>
    /// pair() establishes the paired device and then calls onEnd. After that, SubControllers holds
    /// the entity under the device's controller id.
    /// </summary>
    class Host : CPLLCSDKPlatform
    {
        public Host(string data) : base(new DriverControllerCreationArgs(data), null, new SOLNOTECBaseDevice(), "Host", "Host") { }
        public void pair(CPLLCSDKPlatformExtension p) { establishPairedDevice(p, p.Device, p.UxCategory); onEnd(); }
    }

    static TestOwner newOwner(string data, bool licensed) => new TestOwner(data, "owner") { isLicensed = licensed, Settings = { isDevice = true } };

    /// <summary>
    /// Static, so it survives across tests; the constructor clears it for each test instance.
    /// </summary>
    static readonly List<string> calls = new();
    static void rec(string s) => calls.Add(s);
    /// <summary>
    /// The fan records "on" from setClose and the fireplace records "off" from setOpen. The asserts
    /// show Services.On reaching the fan's setClose and Services.Off reaching the fireplace's
    /// setOpen.
    /// </summary>
    class Door : SOLNOTECCoverDevice { public override void setOpen() => rec("open"); public override void setClose() => rec("close"); }
    class Relay : SOLNOTECRelayDevice { public override void setOpen() => rec("open"); public override void setClose() => rec("close"); }
    class Fan : SOLNOTECFanDevice { public override void setClose() => rec("on"); public override void setFanSpeed(long v) => rec("speed " + v); public override void setFanDirection(bool v) => rec("reverse " + v); }
    class Fire : SOLNOTECFirePlaceDevice
    {
        public override void setOpen() => rec("off"); public override void setFlame(long v) => rec("flame " + v);
        public override void setFanOn() => rec("fan on"); public override void setFanSpeed(long v) => rec("fan " + v);
    }
    class Button : SOLNOTECButtonDevice { public override void setPress() => rec("press"); public override void setRelease() => rec("release"); }
    class Scenes : SOLNOTECListButtonsDevice { public override void setPress(int i, string[] v) => rec($"press {i} {string.Join("|", v)}"); }

    readonly Host host;
    readonly List<string> raised = new();

    public EntrySensorFanButtonTests() { calls.Clear(); host = new Host(root); }

    /// <summary>
    /// The host is released before the base disposal.
    /// </summary>
    void IDisposable.Dispose() { host.Dispose(); Dispose(); }

    /// <summary>
    /// Consecutive strings are paired as key and value: cfg("a", "1", "b", "2") gives { a: "1", b:
    /// "2" }. Integer division drops an odd trailing string.
    /// </summary>
    static Values cfg(params string[] kv) => Enumerable.Range(0, kv.Length / 2).ToDictionary(i => kv[2 * i], i => (DriverEntityValue?)new(kv[2 * i + 1]));

    // Applies each step of the sub-device's configuration, as the host does.
    void apply(string id, Values values = null)
    {
        DataDrivenConfigurationController c = host.SubControllers[id].ConfigurationController;
        Assert.NotEmpty(c.Args.Definition.Steps);
        // Every step must apply with a null (no error) result.
        foreach (var step in c.Args.Definition.Steps) Assert.Null(c.ApplyValues(ApplyConfigurationAction.apply, step.Id, values ?? cfg()));
    }

    // Pairs the model, sets the sub-device's licence, applies its configuration.
    BaseDriverEntity run(CPLLCSDKPlatformExtension paired, bool licensed = true, Values values = null)
    {
        host.pair(paired);
        BaseDriverEntity e = host.SubControllers[paired.ControllerId].Entity;
        // Subscribing before the licence and apply record the events raised during configuration,
        // such as the first "StateOff" and "Enable".
        e.EventRaised += (id, label) => raised.Add(id);
        licence(e, licensed);
        apply(paired.ControllerId, values);
        return e;
    }

    static void licence(object e, bool on) => ((ICPLLCOwner)e).isLicensed = on;
    static void update(object e) => ((IPlatformExtension)e).Update();
    static object[] props(BaseDriverEntity e, params string[] ids) => ids.Select(e.GetPropertyValue).ToArray();

    /// <summary>
    /// With no value the command gets an empty argument set; otherwise it gets one argument under
    /// name.
    /// </summary>
    static void invoke(BaseDriverEntity e, string id, DriverEntityValue? v = null, string name = "value") =>
        e.InvokeCommand(id, v == null ? new() : new Dictionary<string, DriverEntityValue> { { name, v.Value } });

    [Fact]
    public void Entry_actions_reach_the_door_once_when_licensed_and_its_state_shows()
    {
        var door = new Door { ID = "gate", Category = SOLNOTECCoverCat.gate };
        // The unlicensed Open records nothing. Once licensed, Close and the first Toggle each
        // record "close", and the Toggle from Closed records "open".
        var e = run(new CPLLCSDKPairedEntry(host, door), licensed: false);
        invoke(e, "Services.Open");
        licence(e, true);
        update(e);
        apply("gate");  // configured again
        invoke(e, "Services.Close");
        invoke(e, "Services.Toggle");
        door.isOn = true;
        door.state = SOLNOTECMoveState.closing;
        update(e);
        door.state = SOLNOTECMoveState.closed;
        update(e);
        Assert.Equal(EntryState.Closed, e.GetPropertyValue("CoverState"));
        invoke(e, "Services.Toggle");
        Assert.Equal(new[] { "close", "close", "open" }, calls);
        // One event per state is expected, in order: open, closing, closed.
        Assert.Equal(new[] { "CoverOpen", "CoverClosing", "CoverClosed" }, raised);
    }

    [Fact]
    public void Binary_sensor_shows_state_input_boolean_switches_when_licensed()
    {
        var contact = new Relay { ID = "contact" };
        var sensor = run(new CPLLCSDKPairedBinarySensor(host, contact, textOn: "Wet", textOff: "Dry"));
        // A binary sensor exposes no On command. Its state text takes textOn while the relay is
        // on.
        Assert.DoesNotContain("Services.On", sensor.CommandIds);
        contact.isOn = true;
        update(sensor);
        Assert.Equal(new object[] { true, "Wet" }, props(sensor, "IsOn", "p_statusOutput"));
        var input = new Relay { ID = "input" };
        var e = run(new CPLLCSDKPairedInputBoolean(host, input), licensed: false);
        invoke(e, "Services.On");
        licence(e, true);
        // Only the licensed On and Off reach the relay, as "close" then "open". The raised list
        // also holds the sensor's events.
        invoke(e, "Services.On");
        invoke(e, "Services.Off");
        Assert.Equal(false, e.GetPropertyValue("IsOn"));
        Assert.Equal(new[] { "close", "open" }, calls);
        Assert.Equal(new[] { "StateOff", "StateOn", "StateOn", "StateOff" }, raised);
    }

    [Fact]
    public void Fan_on_and_the_fan_values_reach_it_and_show()
    {
        var fan = new Fan { ID = "fan", hasSetSpeed = true, hasDirection = true };
        var e = run(new CPLLCSDKPairedFan(host, fan));
        // A fan without the breeze feature gets no SetBreeze command.
        Assert.DoesNotContain("SetBreeze", e.CommandIds);
        invoke(e, "Services.On");
        Assert.Equal(new object[] { "fanOn", "on" }, props(e, "p_statusIcon", "p_statusOutput"));
        invoke(e, "SetSpeed", new(3L));
        invoke(e, "SetReverse", new(true));
        Assert.Equal(new[] { "on", "speed 3", "reverse True" }, calls);
        // A speed changed on the model is published at the next update.
        fan.speed.value = 5;
        update(e);
        Assert.Equal(new object[] { true, 5L, true }, props(e, "IsOn", "Speed", "Reverse"));
        invoke(e, "Services.Off");
        Assert.Equal(new object[] { "fanOff", "off" }, props(e, "p_statusIcon", "p_statusOutput"));
    }

    [Fact]
    public void Fireplace_off_flame_and_fan_reach_it_and_show()
    {
        var fire = new Fire { ID = "fire", hasSetFlame = true, hasFan = true, hasSetFan = true, isOn = true };
        var e = run(new CPLLCSDKPairedFirePlace(host, fire));
        invoke(e, "SetFlame", new(4L));
        invoke(e, "SetFanOn", new(true));
        invoke(e, "SetFanSpeed", new(2L));
        invoke(e, "Services.Off");
        // The recording setters store nothing, so the published values must come from the adapter:
        // flame 4, fan on, speed 2 and off.
        Assert.Equal(new[] { "flame 4", "fan on", "fan 2", "off" }, calls);
        Assert.Equal(new object[] { 4L, true, 2L, false }, props(e, "Flame", "FanOn", "FanSpeed", "IsOn"));
    }

    [Fact]
    public void Button_press_reaches_it_once_and_raises_its_event_enable_disable()
    {
        var button = new Button { ID = "bell" };
        var e = run(new CPLLCSDKPairedButton(host, button), licensed: false);
        // Unlicensed, neither the press nor the disable takes effect.
        invoke(e, "btn30.press");
        invoke(e, "disable");  // only when licensed
        licence(e, true);
        apply("bell");
        invoke(e, "Services.Press");
        invoke(e, "btn30.press");
        // Each press records press then release, once per command.
        Assert.Equal(new[] { "press", "release", "press", "release" }, calls);
        ((IPlatformExtension)e).Trigger("user");
        // Three pressed events come from Services.Press, btn30.press and Trigger; the unlicensed
        // press raised none.
        Assert.Equal(3, raised.Count(r => r == "btn30.pressed"));
        invoke(e, "disable");
        Assert.Equal("Disabled", e.GetPropertyValue("p_statusMedium"));
        invoke(e, "enable");
        Assert.Equal("Button", e.GetPropertyValue("p_statusMedium"));
        // The first Enable is raised before the disable command, during configuration.
        Assert.Equal(new[] { "Enable", "Disable", "Enable" }, raised.Where(r => r.EndsWith("able")));
    }

    [Fact]
    public void Button_list_press_i_sends_its_values_if_named_licensed_enabled()
    {
        var scenes = new Scenes { ID = "scenes" };
        // Three buttons are named scene1 "Movie" and scene3 " Dinner ", each with its Code value;
        // scene2 is unnamed.
        var e = run(new CPLLCSDKPairedButtonList(host, scenes, "Scene", new[] { "Code" }, null, 3),
            values: cfg("scene1", "Movie", "scene1Code", "M1", "scene3", " Dinner ", "scene3Code", "D3"));
        var list = (CPLLCSDKPairedButtonList)e;
        // press(2) sends the third button's code "D3" and raises pressed3. "movie" matches "Movie"
        // regardless of case, giving index 0 and pressed1. Unnamed 1, out-of-range 3 and -1, and
        // the unmatched "Nothing" send nothing.
        list.press(2);
        invoke(e, "scenePress", new("movie"), "scene");
        foreach (int i in new[] { 1, 3, -1 }) list.press(i);
        invoke(e, "scenePress", new("Nothing"), "scene");
        Assert.Equal(new[] { "press 2 D3", "press 0 M1" }, calls);
        Assert.Equal(new[] { "bl100.pressed3", "bl100.pressed1" }, raised.Where(r => r.StartsWith("bl")));
        licence(e, false);
        list.press(0);
        licence(e, true);
        invoke(e, "disable");
        list.press(0);
        // Neither the unlicensed press nor the press while disabled adds a call.
        Assert.Equal(2, calls.Count);
    }

    // What a paired class does with an adapter.
    static T configure<T>(TestOwner owner, T device, Values values) where T : ICPLLCDevice, ICPLLCDeviceExtension
    {
        // Attributes, properties and link come first. Then the owner's single configuration step
        // must apply without error, before attributes are retrieved, actions and events
        // established, and initialization and end run.
        device.establishAttributes(owner.apply);
        device.establishProperties();
        device.Link();
        Assert.Null(owner.apply(ApplyConfigurationAction.apply, owner.Configuration.Args.Definition.Steps.Single().Id, values));
        device.RetrieveAttributes();
        device.establishActions();
        device.establishEvents();
        device.handleInitialization();
        owner.end();
        return device;
    }

    [Fact]
    public void Interlock_keeps_the_last_pressed_or_set_button_current()
    {
        var owner = newOwner(root, true);
        // The modes are "Eco" and "Boost"; mode 3 is unnamed. onButtonPressed records presses that
        // switch the mode.
        var list = configure(owner, new CPLLCSDKDeviceListInterlock(owner, new Scenes(), "Mode", 3) { onButtonPressed = i => rec("press " + i) }, cfg("mode1", "Eco", "mode2", "Boost"));
        Func<object[]> shown = () => props(owner, "il100.current", "btnMode100.enabled", "btnMode101.enabled");
        // press(1) makes Boost current and records "press 1". press(2), on the unnamed third mode,
        // leaves Boost and records nothing. The current mode's button is shown disabled.
        list.press(1);
        list.press(2);
        Assert.Equal(new object[] { "Boost", true, false }, shown());
        // setMode matches regardless of case and does not call onButtonPressed. An unmatched name
        // clears the current mode to an empty string.
        list.setMode("eco");
        Assert.Equal(new object[] { "Eco", false, true }, shown());
        list.setMode("none");
        Assert.Equal("", list.Current);
        Assert.Equal(new[] { "press 1" }, calls);
    }

    CPLLCSDKDeviceEventList events(TestOwner owner)
    {
        // Five events, of which 1, 3 and 4 are named.
        var list = configure(owner, new CPLLCSDKDeviceEventList(owner, new SOLNOTECBaseDevice(), 5), cfg("EventList01", "Arrive", "EventList03", "Leave", "EventList04", "Sleep"));
        owner.EventRaised += (id, label) => raised.Add(id + " " + label);
        return list;
    }

    [Fact]
    public void Event_list_raises_named_events_and_keeps_the_last_over_a_restart()
    {
        var owner = newOwner(root, false);
        var list = events(owner);
        Assert.False(list.trigger(1));
        owner.isLicensed = true;
        // 0 and 6 lie outside 1 to 5, and 2 is unnamed, so none of them fires.
        foreach (int i in new[] { 0, 2, 6 }) Assert.False(list.trigger(i));
        // In "?1,3,5-7", 1 and 3 are named and fire; 5 is unnamed and 6 and 7 are out of range,
        // giving 2.
        Assert.Equal(2, list.trigger("?1,3,5-7"));
        Assert.True(list.trigger(4));
        Assert.Equal(new[] { "EventList01 Event 01 (Arrive)", "EventList03 Event 03 (Leave)", "EventList04 Event 04 (Sleep)" }, raised);
        list.Dispose();

        // A new owner on the same root reads back the last event both as Last and as the "Last"
        // property.
        owner = newOwner(root, true);
        list = events(owner);
        Assert.Equal(new object[] { "Event 04 (Sleep)", "Event 04 (Sleep)" }, new[] { list.Last, owner.GetPropertyValue("Last") });
        invoke(owner, "disable");
        // While disabled, even the named event 3 does not fire.
        Assert.False(list.trigger(3));
    }
}

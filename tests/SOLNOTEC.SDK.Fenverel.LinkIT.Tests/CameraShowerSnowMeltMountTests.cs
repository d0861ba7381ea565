/*
 * Runs camera, shower, snow-melt and mount adapters under a SubDeviceOwner. Each test compares the
 * recorded model calls and published properties, then checks that the family drops commands once
 * unlicensed. Two tests drive the polling timer and the scheduler with real sleeps, so their
 * margins are hundreds of milliseconds to seconds. The last test writes a parameter file under the
 * temporary root and checks which entries override the declared defaults. The shared collection
 * keeps these tests from running in parallel with the other classes in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.Support;
using Xunit;

namespace SOLNOTEC.SDK.Fenverel.LinkIT.Tests;

/// <summary>Camera, shower, snow melt and mount adapters run by a caller's owner (SubDeviceOwner); polling, scheduler, fill-ins.</summary>
[Collection("SOLNOTECFile.Root")]
public class CameraShowerSnowMeltMountTests : TempRoot
{
    static string[] seen() => ModelCalls.seen();
    /// <summary>
    /// Polls every 20 ms, ms / 20 times: 250 tries, about 5 s, by default. It returns silently on
    /// timeout.
    /// </summary>
    static void wait(Func<bool> done, int ms = 5000) { for (int i = 0; i < ms / 20 && !done(); i++) Thread.Sleep(20); }
    static SOLNOTECRange range(double min, double max, double value) => new SOLNOTECRange { min = min, max = max, step = 1, value = value };
    /// <summary>
    /// One setting with a long value, e.g. config(key, 1) gives { key: 1 }.
    /// </summary>
    static Dictionary<string, DriverEntityValue?> config(string key, long value) => new Dictionary<string, DriverEntityValue?> { { key, new DriverEntityValue(value) } };

    /// <summary>
    /// Without an explicit setting, one entry under key "-" with 0 is still applied.
    /// </summary>
    SubDeviceOwner start(SOLNOTECBaseDevice model, Func<SubDeviceOwner, ICPLLCDevice> create, string key = "-", long value = 0) => SubDeviceOwner.start(root, model, create, config(key, value));

    /// <summary>
    /// Each command is sent with both a "value" of 50 and a "Command" of moveDirection, so commands
    /// reading either argument get one. Any model call recorded afterwards fails the test.
    /// </summary>
    static void unlicensed(SubDeviceOwner o, params string[] commands)
    {
        o.isLicensed = false;
        ModelCalls.clear();
        foreach (string c in commands) o.run(c, ("value", 50L), ("Command", "moveDirection"));
        Assert.Empty(seen());
    }

    [Fact]
    public void Camera_actions_reach_the_model_values_publish_types_convert_and_it_polls()
    {
        var cam = new RecordingCamera { hasPanTilt = true, hasDiagonal = true, hasOrientation = true, hasZoomLevel = true, hasFocusLevel = true, hasBrightness = true,
            hasPrivacy = true, hasPower = true, presets = 4, hasPresetSave = true, hasPolling = true, pollingMin = 1 };
        cam.streams.Add(new SOLNOTECCameraStream { id = "s1", url = "rtsp://cam/1", width = 1920, height = 1080, bitrate = 4000, audioEncoding = "aac" });
        SubDeviceOwner o = start(cam, x => new CPLLCSDKDeviceCamera(x, cam), fieldKeys.ff_pollingSeconds, 1);
        // A direction move uses one speed for both axes ("move left 0.3 0.3"). A step move is
        // expected to be followed by "stop upRight" with no further command, so the test waits for
        // the fourth call.
        o.run("moveLeft", ("Command", "moveDirection"), ("speed", 0.3));
        o.run("moveLeft", ("Command", "moveStop"));
        o.run("moveUpRight", ("Command", "step"), ("panSpeed", 0.2), ("tiltSpeed", 0.4));
        wait(() => seen().Length == 4);
        // Pan 500 is expected to reach the model as 180; tilt -10 passes unchanged.
        o.run("PathPanTilt", ("pan", 500.0), ("tilt", -10.0));
        // Focus 0.25 and brightness 0.8 are expected as 25 and 80, and zoom 20 as 10.
        foreach (var (c, v) in new[] { ("zoomLevelSet", 20.0), ("focusLevelSet", 0.25), ("brightnessLevelSet", 0.8) }) o.run(c, ("value", v));
        o.run("privacyOn");
        o.run("powerToggle");
        // Dest 2 recalls preset 2; Dest 9 is beyond the four presets and records nothing.
        o.run("deviceDestination", ("Dest", "2"));
        o.run("deviceDestination", ("Dest", "9"));
        Assert.Equal("3", ((SceneControllerSceneSaveResult)o.run("presetSaveAction", ("Dest", "3"))).Id);
        // Dest 5 is beyond the four presets, so the save result carries Invalid and no call is
        // recorded.
        Assert.Equal(SceneControllerSaveError.Invalid, ((SceneControllerSceneSaveResult)o.run("presetSaveAction", ("Dest", "5"))).Error);
        Assert.Equal(new[] { "move left 0.3 0.3", "stop left", "move upRight 0.2 0.4", "stop upRight", "orient 180 -10", "zoom 10", "focus 25", "bright 80",
            "privacy True", "power False", "recall 2", "save 3" }, seen());

        // The model's pan 42 is published as 42, and focus 50 as 0.5.
        cam.pan.value = 42; cam.focus.value = 50;
        o.adapter.update();
        Assert.Equal((42.0, 0.5), (o["panPosition"], o["focusLevel"]));
        MediaStreamEncoder encoder = ((IDictionary<string, MediaStreamEncoder>)o["Encoders"])["s1"];
        // Stream s1 becomes an encoder keyed "s1", with its url as Location and its height as
        // vertical resolution, plus a connector with node "nodeID000".
        Assert.Equal(("rtsp://cam/1", 1080.0, "nodeID000"), (encoder.Location, encoder.VideoData.VerticalResolution, ((IDictionary<string, MediaDeviceConnector>)o["Connectors"])["s1"].Node));
        EntityTypeInstance type = o.TypeLookup.Find("mediaStream:Encoder");
        DriverEntityValue value = type.ToValue(encoder, o.TypeLookup);
        var back = (MediaStreamEncoder)type.InstanceFromValue(value, o.TypeLookup);
        // A round trip through the entity type keeps bitrate 4000 and width 1920. The stream sets
        // no video encoding, yet H265 is expected; "aac" maps to Aac.
        Assert.Equal((4000.0, 1920.0, MediaStreamEncoding.H265, MediaStreamEncoding.Aac), (back.Bitrate, back.VideoData.HorizontalResolution, back.VideoEncoding, back.AudioEncoding));
        cam.streams[0].url = "rtsp://cam/2";
        o.adapter.update();
        Assert.Equal("rtsp://cam/2", ((IDictionary<string, MediaStreamEncoder>)o["Encoders"])["s1"].Location);
        DelegateCommandInstance save = o.GetCommand("presetSaveAction");
        // presetSaveAction is expected to take Dest and LinkNode, in that order, and to return a
        // save result.
        Assert.Equal((typeof(SceneControllerSceneSaveResult), "Dest,LinkNode"), (save.ReturnType, string.Join(",", save.Parameters.Keys)));

        wait(() => cam.polls >= 1);
        o.adapter.Dispose();
        int polls = cam.polls;
        // After Dispose, 1.3 s covers more than one 1 s interval, so any surviving poll would
        // raise the count.
        Thread.Sleep(1300);
        Assert.Equal((true, polls), (polls >= 1, cam.polls));
        unlicensed(o, "moveLeft", "zoomLevelSet", "PathPanTilt");
        // Unlicensed, a save answers Denied rather than Invalid.
        Assert.Equal(SceneControllerSaveError.Denied, ((SceneControllerSceneSaveResult)o.run("presetSaveAction", ("Dest", "1"))).Error);
    }

    [Fact]
    public void Shower_start_stop_presets_target_in_the_shown_scale_and_mode_events()
    {
        // The model is in Celsius but the owner shows Fahrenheit: 37.5 °C is 99.5 °F and 38 °C is
        // 100.4 °F, both expected as 100. With two presets, the third preset button btn102 is
        // hidden.
        var sh = new RecordingShower { useFahrenheit = false, currentTemp = 37.5, mode = SOLNOTECShowerMode.ready, targetTemp = range(30, 45, 38), presets = { "Morning", "Evening" } };
        SubDeviceOwner o = start(sh, x => { x.Settings.tempScale = "fahrenheit"; x.Settings.hasEnableDisable = true; return new CPLLCSDKDeviceShower(x, sh); });
        Assert.Equal(("eventready", "Ready", 100L, 100L, "Morning", false),
            (o.events.Last(), o["txtinformation30.line0"], o["rgtemperature60.value"], o["slTargetTemperature50.value"], o["btn100.label"], o["btn102.visible"]));
        // btn40 is expected as "on 0", btn41 as "off", and btn101, the second preset button, as
        // "on 2".
        foreach (string c in new[] { "btn40.press", "btn41.press", "btn101.press" }) o.run(c);
        // 104 °F converts back to 40 °C: (104 − 32) / 1.8 = 40.
        o.run("setslTargetTemperature50.value", ("value", 104L));
        Assert.Equal(new[] { "on 0", "off", "on 2", "target 40" }, seen());

        sh.mode = SOLNOTECShowerMode.paused; sh.currentTemp = 40;
        o.adapter.update();
        // Current temperature 40 °C is shown as 104 °F.
        Assert.Equal(("eventpaused", "Paused", 104L), (o.events.Last(), o["txtinformation30.line0"], o["rgtemperature60.value"]));
        o.run("disable");
        // disable is expected to set this hidden-UI property string on the tile.
        Assert.Equal("SOLNOTEC_SDK_HIDDEN visible-false", o["uiMainHiddenValue"]);
        unlicensed(o, "btn40.press", "btn41.press", "setslTargetTemperature50.value");
    }

    [Fact]
    public void Snow_melt_group_start_stop_status_text_and_started_stopped_event()
    {
        // Slab 28 and outdoor 20 appear as °F unchanged. The initial melt-group setting of 5
        // produces the first "group 5".
        var m = new RecordingSnowMelt { hasMeltGroup = true, hasSlabTemp = true, slabTemp = 28, hasOutdoorTemp = true, outdoorTemp = 20, mode = SOLNOTECSnowMeltMode.idle };
        SubDeviceOwner o = start(m, x => new CPLLCSDKDeviceSnowMelt(x, m), CPLLCSDKDeviceSnowMelt.ioMeltGroup, 5);
        Assert.Equal(("Ready", "Slab 28°F", "Outdoor 20°F"), (o["txtReady30.line0"], o["txtReady30.line1"], o["txtReady30.line2"]));
        o.run("btn40.press");
        o.run("btn41.press");
        o.ConfigurationController.ApplyValues(DataDrivenConfigurationController.ApplyConfigurationAction.Update, "step", config(CPLLCSDKDeviceSnowMelt.ioMeltGroup, 99));
        Assert.Equal(new[] { "group 5", "start", "stop", "group 5" }, seen()); // out of range keeps the group

        // Melting raises the started event and sets the warning text; returning to idle raises
        // stopped. The count of started events shows it is raised once per transition, not on
        // every update.
        m.mode = SOLNOTECSnowMeltMode.melting;
        o.adapter.update();
        Assert.Equal((CPLLCSDKDeviceSnowMelt.ceStarted, "Melting, slab 28°F"), (o.events.Last(), o[_TilePropertyNames.UI_WARNING]));
        m.mode = SOLNOTECSnowMeltMode.idle;
        o.adapter.update();
        Assert.Equal((CPLLCSDKDeviceSnowMelt.ceStopped, 1), (o.events.Last(), o.events.Count(e => e == CPLLCSDKDeviceSnowMelt.ceStarted)));
        unlicensed(o, "btn40.press", "btn41.press");
    }

    [Fact]
    public void Mount_jog_stop_home_elevation_azimuth_and_presets()
    {
        var mt = new RecordingMount { hasJog = true, hasStop = true, hasHome = true, hasPosition = true, presets = 3, hasPresetSave = true, elevation = range(0, 90, 10), azimuth = range(0, 360, 20) };
        SubDeviceOwner o = start(mt, x => new CPLLCSDKDeviceMount(x, mt));
        // btn40 stops and btn41 homes; btn102 recalls preset 3 and btn121 saves preset 2.
        foreach (string c in new[] { "dnMountJog30.up", "dnMountJog30.right", "dnMountJog30.home", "btn40.press", "btn41.press", "btn102.press", "btn121.press" }) o.run(c);
        o.run("setslElevation50.value", ("value", 45L));
        // Elevation 45 is sent with the current azimuth 20. Azimuth 400 is expected as 360 and
        // keeps the elevation of 45.
        o.run("setslAzimuth60.value", ("value", 400L));
        Assert.Equal(new[] { "up", "right", "home", "stop", "home", "recall 3", "save 2", "position 45 20", "position 45 360" }, seen());
        Assert.Contains("dnMountJog30.pressed.up", o.events);

        // The update publishes elevation 30 and the status text only after isInitialized is set.
        mt.elevation.value = 30; mt.azimuth.value = 90; mt.isInitialized = true;
        o.adapter.update();
        Assert.Equal((30L, "Elevation 30, Azimuth 90"), (o["slElevation50.value"], o[CPLLCSDKDriverResources.guidPropertyuiStatusIconsValueIconCenter]));
        unlicensed(o, "dnMountJog30.up", "btn40.press", "btn120.press", "setslElevation50.value");
    }

    [Fact]
    public void Polling_backs_off_on_failure_and_PollNow_keeps_the_interval()
    {
        int polls = 0, before;
        // using disposes the polling timer even when an assertion fails.
        using var p = new SOLNOTECPolling { onTimedout = () => Interlocked.Increment(ref polls), backoffMaximum = 4 };
        for (int i = 0; i < 8; i++) p.Start(1); // a timer id taken for the interval would now be 8 s or more
        for (int i = 0; i < 5; i++) p.Failed(); // 1 s doubled up to the 4 s maximum
        // With the interval backed off to 4 s, a 2.5 s sleep must see no poll.
        Interlocked.Exchange(ref polls, 0);
        Thread.Sleep(2500);
        Assert.Equal(0, polls);
        // Success restores the 1 s interval, so a poll is expected within 3 s.
        p.Succeeded();
        wait(() => polls >= 1, 3000);
        p.PollNow();
        before = polls;
        wait(() => polls > before, 3000);
        Assert.True(before >= 1 && polls > before);
        // PollNow before Stop must not leave the timer running: no poll may come in the next 1.5
        // s.
        p.PollNow();
        p.Stop();
        before = polls;
        Thread.Sleep(1500);
        Assert.Equal(before, polls);
    }

    [Fact]
    public void Scheduler_fires_at_the_wall_clock_times_in_order_and_skips_missed_or_cleared()
    {
        var fired = new List<string>();
        using var s = new SOLNOTECScheduler { onEventFired = e => { lock (fired) fired.Add(e.name); } };
        DateTime now = DateTime.Now;
        // Events may be scheduled before or after scheduleStart and in any order, and "early" is
        // given in UTC. They are expected to fire in wall-clock order: early at 0.7 s, added at 1
        // s, late at 1.5 s. "missed" lies five minutes in the past and never fires.
        s.scheduleEvent("late", now.AddMilliseconds(1500));
        s.scheduleEvent("early", now.AddMilliseconds(700).ToUniversalTime());
        s.scheduleEvent("missed", now.AddMinutes(-5));
        s.scheduleStart();
        s.scheduleEvent("added", now.AddMilliseconds(1000));
        // Nothing is due within 150 ms, so an empty list shows no event fires on scheduling or
        // start.
        Thread.Sleep(150);
        Assert.Empty(fired);
        wait(() => { lock (fired) return fired.Count >= 3; });
        // scheduleClear drops this pending event; the 700 ms sleep passes its due time.
        s.scheduleEvent("cleared", DateTime.Now.AddMilliseconds(300));
        s.scheduleClear();
        Thread.Sleep(700);
        Assert.Equal(new[] { "early", "added", "late" }, fired);
    }

    [Fact]
    public void FillIn_takes_installer_defaults_from_the_parameter_file()
    {
        var errors = new List<string>();
        // The parameter file name is built from the assembly name under the temporary root.
        // FillIns.Folder is static and is restored in finally so other tests keep their folder.
        string folder = FillIns.Folder, file = Path.Combine(root, "SOLNOTEC-" + typeof(CPLLCIO).Assembly.GetName().Name + "-Parameters.json");
        Func<string, (string, long, bool)> fill = json =>
        {
            File.WriteAllText(file, json);
            var c = new CPLLCIO(new DataDrivenConfigurationControllerArgs("fill"), null);
            c.addString("p3Name", "Name", "", "none", false, false);
            c.addNumber("p3Seconds", "Seconds", "", 30, 1, 300, false, false);
            c.addBoolean("p3Flag", "Flag", "", false, false, false);
            // Failures are reported through the callback by area; the errors list accumulates
            // across every fill call.
            CPLLCIO.fillIn(c.Args.Definition.Items, (area, e) => errors.Add(area));
            return (c.getString("p3Name"), c.getLong("p3Seconds"), c.getBool("p3Flag"));
        };
        FillIns.Folder = root;
        try
        {
            // Keys match regardless of case ("P3NAME") and string values are trimmed; keys not in
            // the file keep their defaults.
            Assert.Equal(("Kitchen", 60L, false), fill("[{\"key\":\"P3NAME\",\"value\":\" Kitchen \"},{\"key\":\"p3Seconds\",\"value\":\"60\"}]"));
            Assert.Equal(("none", 30L, true), fill("[{\"key\":\"p3Flag\",\"value\":\"true\"}]"));
            // Malformed JSON leaves every default and reports no area, since errors ends with a
            // single entry.
            Assert.Equal(("none", 30L, false), fill("{ not json"));
            // "sixty" cannot be read as a number, so p3Seconds keeps 30 and its area is reported,
            // while the other keys in the same file still apply.
            Assert.Equal(("Kitchen", 30L, true), fill("[{\"key\":\"p3Name\",\"value\":\"Kitchen\"},{\"key\":\"p3Seconds\",\"value\":\"sixty\"},{\"key\":\"p3Flag\",\"value\":\"true\"}]"));
            Assert.Equal(new[] { "[CPLLCIO]: fillIn(p3Seconds)" }, errors);
        }
        finally { FillIns.Folder = folder; }
    }
}

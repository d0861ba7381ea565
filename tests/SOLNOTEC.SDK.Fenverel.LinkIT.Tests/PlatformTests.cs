/*
 * Runs the whole Platform the way a host would: configuration values go in through ApplyValues,
 * frames come out through the Bus transport, and Lines captures console output. start builds a
 * platform in the temp root and can set the serial channel and link shade names. link applies the
 * 24 names and then every sub-device step. Because sends are paced, tests wait on the recorded
 * frames, and an optional settle time checks that no extra frame follows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.Devices;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.Support;
using Xunit;
using static Crestron.DeviceDrivers.SDK.EntityModel.DataDrivenConfigurationController;
using C = SOLNOTEC.Devices.FenverelCommand;

namespace SOLNOTEC.SDK.Fenverel.LinkIT.Tests
{
    // Platform driven as example/Program.cs drives it; a link sends 24 packets paced 250 ms.
    [Collection("SOLNOTECFile.Root")]
    public class PlatformTests : TempRoot
    {
        /// <summary>
        /// Seven commands whose frames come out as Up, Down, Stop, TiltUp, TiltDown, Goto and Save;
        /// the licensed test sends the first three one by one and the rest through Skip(3).
        /// </summary>
        static readonly string[] commands = { "Services.Open", "Services.Close", "Services.Stop", "Services.TiltOpen", "Services.TiltClose", "setupGoto", "setupSave" };

        /// <summary>
        /// Polls every 50 ms until done holds or time runs out, then checks done once more so a
        /// success at the deadline still counts. 12 s covers a full link of 24 frames at 250 ms
        /// each, about 6 s.
        /// </summary>
        static bool until(Func<bool> done, int ms = 12000)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(ms); !done() && DateTime.Now < end;) Thread.Sleep(50);
            return done();
        }

        // The host's transport: frames as "channel hex".
        class Bus : IDriverEntityTransport
        {
            public readonly List<string> frames = new List<string>();
            /// <summary>
            /// Writes and the snapshot taken in wait share the lock on frames.
            /// </summary>
            public void Send(string channelId, string data) { lock (frames) frames.Add(channelId + " " + SOLNOTECDump.Hex("", data)); }
            /// <summary>
            /// Waits for count frames, then sleeps settle ms so any frame that should not come has
            /// time to arrive, then returns a copy.
            /// </summary>
            public List<string> wait(int count, int settle = 0) { until(() => frames.Count >= count); Thread.Sleep(settle); lock (frames) return frames.ToList(); }
        }

        // Console.Out (CrestronConsole.PrintLine).
        class Lines : StringWriter
        {
            readonly List<string> all = new List<string>();
            /// <summary>
            /// Only WriteLine(string) is captured; other writes go to the base StringWriter and are
            /// never searched.
            /// </summary>
            public override void WriteLine(string s) { lock (all) all.Add(s); }
            public bool has(string part, int ms = 3000) => until(() => { lock (all) return all.Any(l => l.Contains(part)); }, ms);
        }

        readonly Bus bus = new Bus();

        /// <summary>
        /// The expected frame is built with the same Packet method and hex dump the platform path
        /// uses, on COM1, so no byte is written out by hand.
        /// </summary>
        static string frame(int channel, C command) => "COM1 " + SOLNOTECDump.Hex("", SOLNOTECFenverel.Packet(channel, command));

        Platform start(string channel, params string[] names)
        {
            var p = new Platform(new DriverControllerCreationArgs(root), new DriverImplementationResources());
            p.ConfigurationController.SetTransport(bus);
            if (channel != null) serial(p, channel);
            if (names.Length > 0) link(p, names);
            return p;
        }

        /// <summary>
        /// The channel is applied as an Initial value of the connection-type step.
        /// </summary>
        static void serial(Platform p, string channel) =>
            p.ConfigurationController.ApplyValues(ApplyConfigurationAction.Initial, fieldKeys.sg_connectionType, new Dictionary<string, DriverEntityValue?> { [fieldKeys.lf_serialChannel] = new DriverEntityValue(channel) });

        static void link(Platform p, string[] names, string key = null)
        {
            // Fills ShadeID1 to ShadeID24 from names in order, and slots past the end of names get
            // an empty string.
            var values = Enumerable.Range(1, 24).ToDictionary(i => "ShadeID" + i, i => (DriverEntityValue?)new DriverEntityValue(i <= names.Length ? names[i - 1] : string.Empty));
            if (key != null) values[fieldKeys.lf_licenseKey] = new DriverEntityValue(key);
            // A null result means the step was accepted; each sub-device then gets its steps
            // applied with no values.
            Assert.Null(p.ConfigurationController.ApplyValues(ApplyConfigurationAction.apply, "ConfigInterface", values));
            foreach (var sub in p.SubControllers.Values)
                foreach (var step in sub.ConfigurationController.Args.Definition.Steps)
                    sub.ConfigurationController.ApplyValues(ApplyConfigurationAction.apply, step.Id, new Dictionary<string, DriverEntityValue?>());
        }

        static void run(ConfigurableDriverEntity sub, params string[] ids) { foreach (string id in ids) sub.Entity.InvokeCommand(id, new Dictionary<string, DriverEntityValue>()); }

        [Fact]
        public void Configuration_offers_the_serial_channel_the_licence_key_and_24_shade_names()
        {
            using (Platform p = start(null))
            {
                var items = p.ConfigurationController.Args.Definition.Items;
                Assert.Contains(items, i => i.Id == fieldKeys.lf_serialChannel && i.Type == ConfigurationItemType.SerialChannel);
                // The ConfigInterface step holds the licence key first, then ShadeID1 to ShadeID24
                // in order, and nothing else.
                Assert.Equal(new[] { fieldKeys.lf_licenseKey }.Concat(Enumerable.Range(1, 24).Select(i => "ShadeID" + i)), items.Where(i => i.StepId == "ConfigInterface").Select(i => i.Id));
            }
        }

        [Fact]
        public void Nothing_is_sent_without_a_channel_then_frames_carry_the_chosen_channel()
        {
            using (Platform p = start(null, "Kitchen"))
            {
                // Names are linked but no channel is set, and 600 ms, more than two pacing slots,
                // pass with no frame.
                Thread.Sleep(600);
                Assert.Empty(bus.frames);
                serial(p, "COM7");
                List<string> sent = bus.wait(2);
                // Once COM7 is set the queued frames go out, each addressed to COM7.
                Assert.True(sent.Count >= 2 && sent.All(f => f.StartsWith("COM7 67 ")));
            }
        }

        [Fact]
        public void Link_sends_add_or_delete_per_channel_and_makes_one_listed_sub_device_per_name_once()
        {
            string[] names = { "Kitchen", " ", "Office" };
            using (Platform p = start("COM1", names))
            {
                // Channel 2's name is only whitespace, so channels 1 and 3 get Add and the other
                // 22 get Delete.
                var linked = Enumerable.Range(1, 24).Select(i => frame(i, i == 1 || i == 3 ? C.Add : C.Delete)).ToList();
                Assert.Equal(linked, bus.wait(24));
                // Linking the same names again sends nothing: the list stays at the first 24
                // frames after a 400 ms settle, and no sub-device is made twice.
                link(p, names);
                Assert.Equal(linked, bus.wait(24, 400));
                // Sub-device keys carry the 1-based channel, and the managed-device list names
                // each one after its shade.
                Assert.Equal(new[] { "fenverel_ch_1", "fenverel_ch_3" }, p.SubControllers.Keys.OrderBy(k => k));
                var managed = (IDictionary<string, PlatformManagedDevice>)p.GetPropertyValue(CPLLCSDKStringDefinitions.pf_ManagedDevices);
                Assert.Equal(new[] { "fenverel_ch_1 Kitchen", "fenverel_ch_3 Office" }, managed.OrderBy(m => m.Key).Select(m => m.Key + " " + m.Value.Name));
            }
        }

        [Fact]
        public void Licensed_shade_sends_each_command_for_its_channel_and_shows_the_move()
        {
            // Nine empty names put Office on channel 10, the sub-device used below.
            using (Platform p = start("COM1", "Kitchen", "", "", "", "", "", "", "", "", "Office"))
            {
                var sub = p.SubControllers["fenverel_ch_10"];
                ((ICPLLCOwner)sub.Entity).isLicensed = true;
                var shade = (FenverelShade)((CPLLCSDKExtensionBase)sub.Entity).Device;
                // Short 200 ms moves let Opening reach Open well within the wait.
                shade.transitionOpen = shade.transitionClose = 200;
                Func<object> state = () => sub.Entity.GetPropertyValue("CoverState");
                var events = new List<string>();
                sub.Entity.EventRaised += (id, label) => { lock (events) events.Add(id); };

                run(sub, "Services.Open");
                Assert.Equal(EntryState.Opening, state());
                Assert.True(until(() => Equals(state(), EntryState.Open)));
                Assert.Equal(new[] { "CoverOpening", "CoverOpen" }, events);
                run(sub, "Services.Close");
                Assert.Equal(EntryState.Closing, state());
                run(sub, "Services.Stop");
                Assert.Equal(EntryState.Open, state());                    // stopped during the close
                // Skip(3) sends the tilt, goto and save commands.
                run(sub, commands.Skip(3).ToArray());

                // 31 frames: 24 from the link and 7 commands; Skip(24) leaves the commands for
                // channel 10 in the order sent.
                Assert.Equal(new[] { C.Up, C.Down, C.Stop, C.TiltUp, C.TiltDown, C.Goto, C.Save }.Select(c => frame(10, c)), bus.wait(31, 300).Skip(24));
            }
        }

        [Fact]
        public void Unlicensed_or_wrong_key_refuses_every_command_and_tells_every_sub_device()
        {
            string[] names = { "Kitchen", "Office" };
            using (Platform p = start("COM1", names))
            {
                var subs = p.SubControllers.Values.ToList();
                // The shades are not yet licensed, so these seven commands on each send no frame.
                subs.ForEach(s => run(s, commands));

                subs.ForEach(s => ((ICPLLCOwner)s.Entity).isLicensed = true); // to see them told
                // A well-formed key that does not match is rejected, and every sub-device is told
                // so.
                link(p, names, "0000-1111-2222-3333-4444-5555-6666");
                Assert.All(subs, s => Assert.False(((ICPLLCOwner)s.Entity).isLicensed));
                subs.ForEach(s => run(s, commands));

                // After the settle, only the 24 link frames exist: neither round of commands nor
                // the relink sent anything.
                Assert.Equal(24, bus.wait(24, 400).Count);
            }
        }

        [Fact]
        public void Debug_flag_file_turns_logging_on_for_the_platform_the_bus_and_every_sub_device()
        {
            var lines = new Lines();
            // Console output is process-wide, so the old writer is put back in finally even when
            // an assertion fails.
            TextWriter saved = Console.Out;
            Console.SetOut(lines);
            try
            {
                using (Platform p = start("COM1", "Kitchen", "Office"))
                {
                    // Without the flag file, nothing is logged with the Platform prefix for 300
                    // ms.
                    Assert.False(lines.has("Platform : ", 300));
                    // The flag file named after the product is picked up while the platform is
                    // running.
                    SOLNOTECFile.WriteAtomic(@"\debug", "SOLNOTEC.SDK.Fenverel.LinkIT", "");
                    Assert.True(lines.has("debugging on"));

                    link(p, new[] { "Kitchen", "Office" });
                    // Each shade's Open appears in the log under its own name, so sub-devices log
                    // too.
                    foreach (var sub in p.SubControllers.Values) run(sub, "Services.Open");
                    Assert.True(lines.has("ApplyConfigurationItemsPlatform"));
                    Assert.True(lines.has(" : tx 67 "));
                    Assert.True(lines.has("TRISTATE: Kitchen Open("));
                    Assert.True(lines.has("TRISTATE: Office Open("));
                }
            }
            finally { Console.SetOut(saved); }
        }

        [Fact]
        public void Dispose_stops_the_bus_queue()
        {
            Platform p = start("COM1", "Kitchen");
            bus.wait(2);
            p.Dispose();
            int sent = bus.frames.Count;
            // 600 ms spans more than two 250 ms slots, and 22 link frames were still queued, so a
            // queue still running would add at least two frames.
            Thread.Sleep(600);
            Assert.InRange(bus.frames.Count, sent, sent + 1); // + one in flight
        }
    }
}

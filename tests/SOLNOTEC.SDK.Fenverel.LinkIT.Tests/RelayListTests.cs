/*
 * Builds a relay list on a test owner, applies an initial configuration that names "Pump" as the
 * first relay with a cycle of 1, and only then attaches a recording relay at index 0. The
 * constructor runs the list's setup calls in a fixed sequence, from establishing attributes
 * through `owner.end()`. Each test then drives index 0 through widget commands and reads back the
 * relay's recorded calls, plus any exceptions the list reported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Extension;
using Xunit;

namespace SOLNOTEC.SDK.Fenverel.LinkIT.Tests
{
    /// <summary>The relay list's cycle: the widget's "cycle" turns the relay off, and on again after the cycle seconds.</summary>
    [Collection("SOLNOTECFile.Root")]
    public class RelayListTests : TempRoot
    {
        /// <summary>Records the relay calls with the time since the start.</summary>
        sealed class Relay : SOLNOTECRelayDevice
        {
            /// <summary>
            /// Every add and read takes this list's lock, because the test polls `count` while
            /// calls are still being recorded.
            /// </summary>
            public readonly List<(string call, long ms)> calls = new List<(string, long)>();
            /// <summary>
            /// Times are relative to when the relay was built, so only differences between entries
            /// are meaningful.
            /// </summary>
            readonly Stopwatch clock = Stopwatch.StartNew();
            public override void setOn() { isOn = true; lock (calls) calls.Add(("on", clock.ElapsedMilliseconds)); }
            public override void setOff() { isOn = false; lock (calls) calls.Add(("off", clock.ElapsedMilliseconds)); }
            public int count { get { lock (calls) return calls.Count; } }
        }

        readonly TestOwner owner;
        readonly Relay relay = new Relay { Name = "Pump" };
        readonly CPLLCSDKDeviceListRelays list;
        readonly List<Exception> errors = new List<Exception>();

        public RelayListTests()
        {
            owner = new TestOwner(root, "relays") { isEnabled = true, Settings = { isDevice = true, hasEnableDisable = false } };
            // `onException` collects the list's exceptions into `errors` so the cycle test can
            // assert there were none.
            list = new CPLLCSDKDeviceListRelays(owner, new SOLNOTECBaseDevice { Name = "Relays" }, "Relay", 2) { onException = (s, e) => errors.Add(e) };
            list.establishAttributes(owner.apply);
            list.establishProperties();
            list.Link();
            // "Pump" matches the recording relay's Name. The cycle of 1 produces the roughly 1000
            // ms gap between off and on that the cycle test checks.
            owner.apply(DataDrivenConfigurationController.ApplyConfigurationAction.Initial, "relays",
                new Dictionary<string, DriverEntityValue?> { { "relay1", new DriverEntityValue("Pump") }, { CPLLCSDKDeviceListRelays.ioCycle, new DriverEntityValue(1L) } });
            list.RetrieveAttributes();
            list.establishActions();
            list.establishEvents();
            list.handleInitialization();
            owner.end();
            // The relay is attached last, after initialization and `end`.
            list.setRelay(0, relay);
        }

        static void wait(Func<bool> done, int ms = 5000)
        {
            // Polls every 20 ms for up to `ms` milliseconds and returns quietly on timeout, so the
            // assertions that follow are what report a missed condition.
            for (var clock = Stopwatch.StartNew(); !done() && clock.ElapsedMilliseconds < ms;) Thread.Sleep(20);
        }

        [Fact]
        public void Cycled_relay_turns_off_then_on_after_the_cycle_seconds()
        {
            owner.isLicensed = true;
            list.List.command(0, CPLLCSDKExtensionUIListRelays.cmdCycle);
            wait(() => relay.count >= 2 && list.List.isOn(0));
            Assert.Empty(errors);
            Assert.Equal(new[] { "off", "on" }, relay.calls.ConvertAll(c => c.call));
            // The 900–3000 ms window brackets the 1-second cycle with room for scheduling delay.
            Assert.InRange(relay.calls[1].ms - relay.calls[0].ms, 900, 3000);
            Assert.True(list.List.isOn(0));
        }

        [Fact]
        public void Nothing_reaches_the_relay_while_unlicensed()
        {
            owner.isLicensed = false;
            list.List.command(0, CPLLCSDKExtensionUIListRelays.cmdCycle);
            list.List.command(0, CPLLCSDKExtensionUIListRelays.cmdOn);
            // Sleeping 1500 ms outlasts the 1-second cycle, so a delayed "on" from the cycle would
            // already have been recorded.
            Thread.Sleep(1500);
            Assert.Equal(0, relay.count);
        }
    }
}

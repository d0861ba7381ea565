using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Extension;
using Xunit;

namespace SOLNOTEC.SDK.Fenverel.LinkIT.Tests
{
    /// <summary>The shade adapter: commands reach the shade only while licensed; a move shows opening, then open.</summary>
    public class CoverTransitionTests
    {
        class Shade : SOLNOTECTriStateDevice
        {
            public readonly List<string> calls = new List<string>();
            public override void setOpen() => calls.Add("open");
            public override void setClose() => calls.Add("close");
            public override void setStop() => calls.Add("stop");
            public override void setTiltOpen() => calls.Add("tiltOpen");
            public override void setTiltClose() => calls.Add("tiltClose");
        }

        static readonly string[] commands = { "Services.Open", "Services.Close", "Services.Stop", "Services.TiltOpen", "Services.TiltClose" };

        readonly TestOwner owner = new TestOwner(null, "shade");
        readonly Shade device = new Shade { Name = "Kitchen", hasStop = true, hasOpenTilt = true, hasCloseTilt = true, transitionOpen = 200, transitionClose = 200 };

        public CoverTransitionTests()
        {
            owner.Settings.hasOpen = owner.Settings.hasClose = true;
            var adapter = new CPLLCSDKDeviceTriState(owner, device);
            adapter.establishProperties();
            adapter.establishActions();
            adapter.establishEvents();
        }

        void run(string command) => owner.InvokeCommand(command, new Dictionary<string, DriverEntityValue>());

        EntryState? state() => ((SOLNOTECProperty<EntryState?>)owner.Properties["CoverState"]).Value;

        [Fact]
        public void Nothing_reaches_the_shade_while_unlicensed()
        {
            foreach (string command in commands) run(command);

            Assert.Empty(device.calls);
            Assert.Equal(SOLNOTECMoveState.unknown, device.state);
            Assert.Null(state());
        }

        [Fact]
        public void Open_shows_opening_then_open_after_the_transition_time()
        {
            var events = new List<string>();
            owner.EventRaised += (id, label) => { lock (events) events.Add(id); };
            owner.isLicensed = true;

            run("Services.Open");
            Assert.Equal(EntryState.Opening, state());
            for (int i = 0; i < 60 && state() != EntryState.Open; i++) Thread.Sleep(50);
            Assert.Equal(EntryState.Open, state());
            Assert.Equal(new[] { "CoverOpening", "CoverOpen" }, events);

            run("Services.Close");
            Assert.Equal(EntryState.Closing, state());
            run("Services.Stop");
            Assert.Equal(EntryState.Open, state());
            run("Services.TiltOpen");
            run("Services.TiltClose");
            Assert.Equal(new[] { "open", "close", "stop", "tiltOpen", "tiltClose" }, device.calls);
            Assert.Contains(owner.Properties.Values.OfType<SOLNOTECProperty<string>>(), page => page.Value != null && commands.Take(3).All(page.Value.Contains));
        }
    }
}

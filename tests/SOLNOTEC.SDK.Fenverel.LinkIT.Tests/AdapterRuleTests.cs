/*
 * Drives light and lock adapters through a test owner's commands and checks what reaches recording
 * models, and whether it is held back while the owner is unlicensed. Each light test builds a
 * fresh owner and adapter through light(); run() sends actions through that owner. Ramp results
 * arrive over time, so the tests poll the recorded lists with wait() and then sleep past the last
 * expected step before comparing whole sequences. The collection attribute puts this class in a
 * shared xUnit collection, so it does not run in parallel with the other classes there.
 */
using System;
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
    /// <summary>Light emulated ramp, lock actions and refresh timer; nothing reaches a model unlicensed.</summary>
    [Collection("SOLNOTECFile.Root")]
    public class AdapterRuleTests : TempRoot
    {
        /// <summary>
        /// Records each value of I, rounded to two places, and each T. The lists are locked because
        /// the test counts them while ramp steps may still be adding. setI also sets isOn to I &gt;
        /// 0, so ramping the level down to zero turns the light off, which the temperature ramp
        /// check depends on.
        /// </summary>
        class Light : SOLNOTECLightDevice
        {
            public readonly List<double> levels = new List<double>();
            public readonly List<int> temps = new List<int>();
            public override void setI() { lock (levels) levels.Add(Math.Round(I, 2)); isOn = I > 0; }
            public override void setT() { lock (temps) temps.Add(T); }
        }

        /// <summary>
        /// Records each setter call by name. setLock also sets isOn, which the test later reads
        /// back as the Locked state.
        /// </summary>
        class Lock : SOLNOTECLockDevice
        {
            public readonly List<string> calls = new List<string>();
            public override void setLock() { calls.Add("lock"); isOn = true; }
            public override void setAutoLock(bool enable) => calls.Add("autoLock " + enable);
            public override void setAutoLockDelay(long seconds) => calls.Add("delay " + seconds);
        }

        /// <summary>
        /// Set by light() or by the lock test, and used by run(), so a test must create it before
        /// sending any action.
        /// </summary>
        TestOwner owner;

        /// <summary>
        /// With no name this gives an empty argument set; otherwise it gives one entry, e.g.
        /// args("value", v) gives { value: v }.
        /// </summary>
        static Dictionary<string, DriverEntityValue> args(string name = null, DriverEntityValue value = default) => name == null ? new Dictionary<string, DriverEntityValue>() : new Dictionary<string, DriverEntityValue> { { name, value } };

        /// <summary>
        /// Polls up to 80 times at 25 ms, about 2 s. On timeout it returns silently, so the
        /// assertion that follows reports the failure.
        /// </summary>
        static void wait(Func<bool> done) { for (int i = 0; i < 80 && !done(); i++) Thread.Sleep(25); }

        /// <summary>
        /// Takes the same lock the setters take, so the count is not read in the middle of an Add.
        /// </summary>
        static int count<T>(List<T> list) { lock (list) return list.Count; }

        /// <summary>
        /// The light starts on, dimmable and CCT at the given level and temperature. Link() must
        /// run before any action reaches the adapter.
        /// </summary>
        Light light(double level, int temperature, bool licensed)
        {
            owner = new TestOwner(root, "adapter") { isLicensed = licensed };
            var device = new Light { Name = "Desk", isDimmable = true, isCCT = true, isOn = true, I = level, T = temperature };
            new CPLLCSDKDeviceLight(owner, device).Link();
            return device;
        }

        object run(string action, string function) => owner.InvokeCommand(action, args("function", new DriverEntityValue(function)));

        [Fact]
        public void Light_ramp_steps_one_percent_until_stop_or_the_bound()
        {
            // Ramping up from 0.5 steps by 0.01, giving 0.51, 0.52, 0.53. After "stop", 100 ms
            // lets a step already in flight land; the count must then hold for 600 ms.
            Light device = light(0.5, 6800, true);
            run("IntensityUpAction", "ramp");
            wait(() => count(device.levels) >= 3);
            run("IntensityUpAction", "stop");
            Thread.Sleep(100);
            int stopped = count(device.levels);
            Thread.Sleep(600);
            Assert.Equal(stopped, count(device.levels));
            Assert.Equal(new[] { 0.51, 0.52, 0.53 }, device.levels.Take(3));

            device.levels.Clear();
            // From 0.02 the down ramp records 0.02 (the set), then 0.01 and 0.0. The 400 ms sleep
            // shows nothing goes below zero.
            owner.InvokeCommand("SetIntensityAction", args("value", new DriverEntityValue(0.02)));
            run("IntensityDownAction", "ramp");
            wait(() => count(device.levels) >= 3);
            Thread.Sleep(400);
            Assert.Equal(new[] { 0.02, 0.01, 0.0 }, device.levels);

            // The level is now 0.0, so setI has set isOn to false and no temperature step may be
            // recorded.
            run("CctUpAction", "ramp");
            wait(() => count(device.temps) >= 2);
            Thread.Sleep(400);
            Assert.Empty(device.temps); // off: no temperature ramp
            device.isOn = true;
            run("CctUpAction", "ramp");
            wait(() => count(device.temps) >= 2);
            Thread.Sleep(400);
            // From 6800, the ramp adds 100 per step. The exact list after the extra sleep shows it
            // stops at 7000.
            Assert.Equal(new[] { 6900, 7000 }, device.temps);
        }

        [Fact]
        public void Light_ramp_never_reaches_the_model_unlicensed_and_stops_when_the_licence_ends()
        {
            // Unlicensed, neither the ramp nor the single step may record anything.
            Light device = light(0.5, 3000, false);
            run("IntensityUpAction", "ramp");
            run("IntensityDownAction", "step");
            Thread.Sleep(400);
            Assert.Empty(device.levels);

            owner.isLicensed = true;
            run("IntensityUpAction", "ramp");
            wait(() => count(device.levels) >= 1);
            // Revoking the licence mid-ramp must stop it. The count is sampled after a 300 ms
            // settle and must not grow over the next 500 ms.
            owner.isLicensed = false;
            Thread.Sleep(300);
            int ended = count(device.levels);
            Thread.Sleep(500);
            Assert.Equal(ended, count(device.levels));
        }

        [Fact]
        public void Lock_actions_and_its_refresh_timer()
        {
            owner = new TestOwner(root, "adapter");
            var device = new Lock { Name = "Door", hasAutoLock = true, hasTracking = true };
            var adapter = new CPLLCSDKDeviceLock(owner, device);
            adapter.establishProperties();
            adapter.Link();

            // Unlicensed, LockAction answers Failure and the delay setting reaches no model call.
            Assert.Equal(LockErrorCode.Failure, owner.InvokeCommand("LockAction", args()));
            owner.InvokeCommand("SetAutoLockDelayAction", args("value", new DriverEntityValue(5L)));
            Assert.Empty(device.calls);

            owner.isLicensed = true;
            // After licensing, Update publishes the current state; isOn is still false, so the
            // last event is Unlocked.
            adapter.Update();
            Assert.Equal(LockEventType.Unlocked, ((SOLNOTECProperty<LockEvent>)owner.Properties["LastLockEvent"]).Value.EventType);
            Assert.Equal(LockErrorCode.Success, owner.InvokeCommand("LockAction", args()));
            Func<LockEventType?> last = () => ((SOLNOTECProperty<LockEvent>)owner.Properties["LastLockEvent"]).Value?.EventType;
            // The LockedRemotely event can arrive after LockAction returns, hence the wait.
            wait(() => last() == LockEventType.LockedRemotely);
            Assert.Equal(LockEventType.LockedRemotely, last());
            Assert.Equal(LockState.Locked, ((SOLNOTECProperty<LockState?>)owner.Properties["LockState"]).Value);

            owner.InvokeCommand("SetAutoLockEnabledAction", args("enabled", new DriverEntityValue(true)));
            // A delay of 99 is expected to reach the model and the AutoLockDelay property as 10.
            owner.InvokeCommand("SetAutoLockDelayAction", args("value", new DriverEntityValue(99L)));
            Assert.Equal(new[] { "lock", "autoLock True", "delay 10" }, device.calls);
            Assert.Equal(10L, ((SOLNOTECProperty<long>)owner.Properties["AutoLockDelay"]).Value);
            // Dispose ends the lock's refresh timer.
            adapter.Dispose();
        }
    }
}

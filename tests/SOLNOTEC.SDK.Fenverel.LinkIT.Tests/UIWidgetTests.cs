/*
 * Each test builds a licensed `TestOwner` on the shared temp root, wires up one UI extension, and
 * checks the result through the owner's property values, saved configuration or command dispatch.
 * The thermostat and scaling tests trace concrete setpoint numbers through range adjustment and
 * unit conversion. The enable/disable test builds a new owner three times on the same root, so
 * state carries across only through what was saved there.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;
using Xunit;

namespace SOLNOTEC.SDK.Fenverel.LinkIT.Tests
{
    /// <summary>Thermostat setpoints, °C/°F scaling, enable/disable across a restart, text list paging.</summary>
    [Collection("SOLNOTECFile.Root")]
    public class UIWidgetTests : TempRoot
    {
        static TestOwner create(string data) => new TestOwner(data, "ui") { isLicensed = true };

        /// <summary>
        /// An empty argument set for commands that take no parameters.
        /// </summary>
        static readonly Dictionary<string, DriverEntityValue> none = new Dictionary<string, DriverEntityValue>();

        static SOLNOTECRange range(double min, double max, double step, double value) => new SOLNOTECRange { min = min, max = max, step = step, value = value };

        static object value(TestOwner o, string name) => o.Properties[name].Value;

        [Fact]
        public void Thermostat_ranges_stay_apart_and_cool_reset_keeps_the_deadzone()
        {
            var owner = create(root);
            var hvac = new CPLLCHVACDevice { isCentigrade = true, heat = range(10, 30, 0.5, 25), cool = range(10, 30, 0.5, 22), currentMode = "cool_reset" };
            var t = new CPLLCSDKExtensionUIThermostat<double>(owner, hvac, owner.Settings, 1);
            t.establishProperties(hvac.heat, hvac.cool);
            var heat = (DriverEntityValueRange)value(owner, "$HR%" + t.solnotecName + "$");
            var cool = (DriverEntityValueRange)value(owner, "$CR%" + t.solnotecName + "$");
            // The shared 10–30 range with step 0.5 is split one step apart: heat tops out at 29.5
            // and cool starts at 10.5.
            Assert.Equal((10.0, 29.5), (heat.Minimum.Value, heat.Maximum.Value));
            Assert.Equal((10.5, 30.0), (cool.Minimum.Value, cool.Maximum.Value));
            // The heat setpoint's definition names the heat range property as its `RangeProperty`.
            Assert.Equal("$HR%" + t.solnotecName + "$", owner.Entity.PropertyDefinitions["$HP%" + t.solnotecName + "$"].RangeProperty);

            // In "cool_reset" with heat 25 and cool 22, cool is raised to 26, one above heat. The
            // new value shows up in the property, the saved configuration and the device itself.
            t.updateDeviceValues();
            Assert.Equal(26.0, value(owner, "$CP%" + t.solnotecName + "$"));
            Assert.Equal(26.0, owner.Configuration.getSaved("$HVC%" + t.solnotecName + "$", 0.0));
            Assert.Equal(26.0, hvac.cool.value);
        }

        [Fact]
        public void Scaled_device_converts_rounds_to_the_step_and_clamps_to_the_device_range()
        {
            var c = new CPLLCHVACDevice { isCentigrade = true, heat = range(10, 30, 0.5, 22), currentTemp = 21.26 };
            var f = new CPLLCSDKHVACScaled(create(root), c, false);
            // With false, the scaled view is in °F. 10→50, 30→86, 22→71.6, which rounds to 72 on
            // the 1° step. The current temperature 21.26→70.268 shows as 70.3.
            Assert.Equal((50.0, 86.0, 1.0, 72.0), (f.heat.min, f.heat.max, f.heat.step, f.heat.value));
            Assert.Equal(70.3, f.currentTemp);
            // 71 °F gives 21.67 °C, which rounds to the device step of 0.5 as 21.5.
            f.heat.value = 71; f.pushHeat();
            Assert.Equal(21.5, c.heat.value);
            // 100 °F gives 37.8 °C, which is clamped to the device maximum of 30.
            f.heat.value = 100; f.pushHeat();
            Assert.Equal(30.0, c.heat.value);

            var d = new CPLLCHVACDevice { isCentigrade = false, heat = range(50, 86, 1, 72) };
            var s = new CPLLCSDKHVACScaled(create(root), d, true);
            // With true, a °F device is shown in °C. 50→10, 86→30, 72→22.2, which rounds to 22 on
            // the 0.5 step.
            Assert.Equal((10.0, 30.0, 0.5, 22.0), (s.heat.min, s.heat.max, s.heat.step, s.heat.value));
            // 22.5 °C gives 72.5 °F, which the test expects to land on 73 at the 1° step.
            s.heat.value = 22.5; s.pushHeat();
            Assert.Equal(73.0, d.heat.value);
        }

        [Fact]
        public void Page_headers_are_well_formed_and_carry_the_click_setting()
        {
            // `uiHeader` leaves the configuration and interface elements open, so the test appends
            // both closing tags before parsing.
            XElement basic = XElement.Parse(CPLLCSDKUIX.uiHeader(false, true) + "</interface></configuration>");
            XElement click = XElement.Parse(CPLLCSDKUIX.uiHeader(false, true, true, false, false) + "</interface></configuration>");
            Assert.Equal(("dark", "1234", "value:true"), ((string)basic.Element("interface").Attribute("backgroundColour"),
                (string)click.Element("interface").Attribute("port"), (string)click.Element("interface").Attribute("isAnalogClick")));
        }

        /// <summary>
        /// Every call builds a new owner and widget on the given root, so `isEnabled` reflects only
        /// the state saved there.
        /// </summary>
        static TestOwner restart(string data)
        {
            var owner = create(data);
            var ui = new CPLLCSDKExtensionUIEnableDisable(owner, "Device");
            ui.establishAttributes();
            ui.retrieveAttributes();
            ui.establishActions();
            return owner;
        }

        [Fact]
        public void Enable_disable_state_survives_a_restart()
        {
            // A root with nothing saved starts enabled.
            Assert.True(restart(root).isEnabled);
            restart(root).InvokeCommand("disable", none);  // the saved strings are inverted on purpose
            TestOwner owner = restart(root);
            Assert.False(owner.isEnabled);
            owner.InvokeCommand("enable", none);
            Assert.True(restart(root).isEnabled);
        }

        [Fact]
        public void Text_list_pages_rows_and_pager()
        {
            var owner = create(root);
            // The row count of 3 is what the paging checks below depend on.
            var list = new CPLLCSDKExtensionUITextList(owner, "Log", 30, 3, true, true);
            int next = 0, previous = 0;
            list.onNext = () => next++;
            list.onPrevious = () => previous++;
            list.Link();
            list.establishProperties();
            list.establishActions();
            // Button commands are named after the button's `solnotecName` plus ".press", and Link
            // attaches `onNext` to the Next button.
            owner.InvokeCommand(list.Next.solnotecName + ".press", none);
            Assert.Equal((1, 0), (next, previous));

            list.setPager(false, true);
            Assert.Equal((false, true), ((bool)value(owner, list.Previous.prVisible), (bool)value(owner, list.Next.prVisible)));

            // Five lines fill only the three rows.
            list.setLines(new[] { "a", "b", "c", "d", "e" });
            Assert.Equal(new object[] { "a", "b", "c" }, list.Rows.Select(r => value(owner, r.solnotecName + ".line0")));
            // Rows left without a line are blanked to "" and hidden.
            list.setLines(new[] { "f" });
            Assert.Equal(new object[] { "f", "", "" }, list.Rows.Select(r => value(owner, r.solnotecName + ".line0")));
            Assert.Equal(new object[] { true, false, false }, list.Rows.Select(r => value(owner, r.prVisible)));
        }
    }
}

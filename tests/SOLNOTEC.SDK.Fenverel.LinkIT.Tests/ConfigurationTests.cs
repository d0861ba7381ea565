/*
 * Checks the configuration helper: an item's Changed flag reflects only the most recent Update,
 * and saved values written in one folder are read back by a new helper on that folder. This class
 * takes no shared temporary root. The first test passes a null folder; the second creates a unique
 * folder and deletes it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Xunit;

namespace SOLNOTEC.SDK.Fenverel.LinkIT.Tests
{
    /// <summary>The configuration helper: applied values and saved values.</summary>
    public class ConfigurationTests
    {
        /// <summary>
        /// Items the helper adds are put in the attributes dictionary it is given, so a test can
        /// look them up by key; the controller id is "dev1".
        /// </summary>
        static CPLLCIO io(string folder, IDictionary<string, ICPLLCAttribute> attributes = null) =>
            new CPLLCIO(DataDrivenConfigurationControllerArgs.FromResources(new DriverControllerCreationArgs(folder), null, "dev1"),
                attributes ?? new Dictionary<string, ICPLLCAttribute>());

        static Dictionary<string, DriverEntityValue?> values(string key, string value) =>
            new Dictionary<string, DriverEntityValue?> { { key, new DriverEntityValue(value) } };

        [Fact]
        public void Item_is_Changed_only_when_a_new_value_is_applied()
        {
            var attributes = new Dictionary<string, ICPLLCAttribute>();
            CPLLCIO configuration = io(null, attributes);
            configuration.addStep("ConfigInterface");
            // The licence item added here is what the test fetches under fieldKeys.lf_licenseKey.
            configuration.addLM("www.fenverel.com");
            configuration.addString("ShadeID1", "Shade 1", "Name", "none", false, false);
            ICPLLCAttribute key = attributes[fieldKeys.lf_licenseKey];
            Assert.Equal("none", configuration.getString("ShadeID1"));

            // Changed is true only when the applied value differs from the stored one. Other items
            // stay unchanged, and "ShadeID1" keeps its default "none" until it is applied.
            configuration.Update(values(fieldKeys.lf_licenseKey, "ABC"));
            Assert.True(key.Changed);
            Assert.False(attributes["ShadeID1"].Changed);
            Assert.Equal("ABC", configuration.getString(fieldKeys.lf_licenseKey));

            // Applying the same "ABC" again clears Changed.
            configuration.Update(values(fieldKeys.lf_licenseKey, "ABC"));
            Assert.False(key.Changed);

            configuration.Update(values(fieldKeys.lf_licenseKey, "XYZ"));
            Assert.True(key.Changed);
            Assert.Equal("XYZ", configuration.getString(fieldKeys.lf_licenseKey));

            // An update that touches only another key resets the licence item's Changed to false
            // and leaves its value.
            configuration.Update(values("ShadeID1", "Kitchen"));
            Assert.False(key.Changed);
            Assert.Equal("XYZ", configuration.getString(fieldKeys.lf_licenseKey));
        }

        [Fact]
        public void Saved_value_is_read_back_by_a_new_helper_on_the_same_folder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cpllcio-" + Guid.NewGuid().ToString("N"));
            try
            {
                CPLLCIO first = io(folder);
                first.addSaved<string>("LastEvent", string.Empty);
                first.storeSaved<string>("LastEvent", "Door open", null);
                // "Count" is stored without addSaved, yet the second helper still reads back 7.
                first.storeSaved<long>("Count", 7, null);

                CPLLCIO second = io(folder);
                second.addSaved<string>("LastEvent", string.Empty);
                Assert.Equal("Door open", second.getSaved<string>("LastEvent", string.Empty));
                Assert.Equal(7L, second.getSaved<long>("Count", 0));
                // A key never stored returns the default the caller passes.
                Assert.Equal("none", second.getSaved<string>("Missing", "none"));
            }
            finally { if (Directory.Exists(folder)) Directory.Delete(folder, true); }
        }
    }
}

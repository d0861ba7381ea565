/*
 * Drives a Fenverel LinkIT serial bus from a Crestron platform driver. The constructor first
 * builds the configuration definition: serial settings (9600, 8, 1, None), a ConfigInterface step
 * and one name field per channel. It then wires the SOLNOTECFenverel callbacks. On a test, or on
 * applying ConfigInterface, the channel names are read back and passed to Link. Each FenverelShade
 * the device object reports through onAdd becomes a FenverelPairedShade. Outgoing bytes from the
 * device object are sent to the serial port as a string.
 */
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Devices;
using SOLNOTEC.SDK.Platform;
using SOLNOTEC.Support;

using System;
using System.Collections.Generic;
using System.Linq;

using static Crestron.DeviceDrivers.SDK.EntityModel.DataDrivenConfigurationController;

namespace SOLNOTEC.SDK.Fenverel.LinkIT
{
    public class Platform : CPLLCSDKPlatform
    {
        /// <summary>
        /// Together with sdNames, this records whether the bus was linked with the current name
        /// list; it is cleared after a serial-step change so the next link runs even if the names
        /// are unchanged.
        /// </summary>
        private bool sdIsValid;
        private readonly SOLNOTECFenverel fenverel = new SOLNOTECFenverel();
        private List<string> sdNames = new List<string>();
        /// <summary>
        /// Static so it can be passed in the base constructor call, where instance fields cannot be
        /// used; its URL is also added to the configuration.
        /// </summary>
        private static SOLNOTECBaseDevice vendor = new SOLNOTECBaseDevice()
        {
            Name = @"Fenverel",
            URL = @"www.fenverel.com"
        };

        public Platform(DriverControllerCreationArgs args, DriverImplementationResources resources) : base(args, resources, vendor, @"Platform", @"LinkIT")
        {
            // Exceptions are reported through onException rather than thrown, so a failure in
            // setupDefinition also skips connectDevice and leaves the callbacks unwired.
            try
            {
                setupDefinition();
                connectDevice();
            }
            catch (Exception ex) { onException(@"Platform constructor", ex); }
        }

        public override void Dispose()
        {
            onConsole?.Invoke($"Platform Dispose");
            fenverel.Dispose();
            base.Dispose();
        }

        protected override void handleDebug()
        {
            onConsole?.Invoke(@"-------------------debug_start-------------------");
            base.handleDebug();
            fenverel.setConsole(onConsole);
        }

        private void setupDefinition()
        {
            onConsole?.Invoke(@"----------------------setupDefinition----------------");
            configuration = new CPLLCIO(ConfigurationControllerArgs, attributes);
            if (debugging) configuration.onConsole = toConsole;
            configuration.onException = onException;
            establishSerial(9600, 8, 1, @"None");
            configuration.addStep(@"ConfigInterface");
            configuration.addLM(vendor.URL);
            // Channels count from 1, so with cChannels of 4 the keys are ShadeID1 to ShadeID4,
            // each defaulting to an empty name.
            for (int i = 1; i <= SOLNOTECFenverel.cChannels; i++)
            {
                configuration.addString(shadeKey(i), "Shade " + i, "Enter Name for Shade " + i, string.Empty, false, false);
            }
            CPLLCIO.fillIn(configuration.Args.Definition.Items, onException);
            establishController();
        }

        /// <summary>
        /// For example, i = 3 gives ShadeID3; the same key is used to define the field here and to
        /// read the name back in busLink.
        /// </summary>
        private static string shadeKey(int i) => string.Format("{0}{1}", @"ShadeID", i);

        private void connectDevice()
        {
            onConsole?.Invoke("----------------connect_device----------------");
            fenverel.onConsole = onConsole;
            fenverel.onException = onException;
            fenverel.onError = onError;
            fenverel.onAdd = Device_onAdd;
            fenverel.onSend = Device_onSend;
        }

        protected override ConfigurationItemErrors ApplyConfigurationItems(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            onConsole?.Invoke(@"-------------------ApplyConfigurationItems" + @"Platform" + @"-------------------" + action + @" " + stepId);
            try
            {
                // The SetupPage step returns null without running any base processing.
                if (stepId == @"SetupPage") return null;
                base.ApplyConfigurationItems(action, stepId, values);
                // Base validation errors end the step before any serial or link change is made.
                if (errorMessages.Count > 0) return handleApplyConfigurationItemsReturn();
                if (isSerialStep(action, stepId)) { setSerialChannel(); sdIsValid = false; }
                // Linking runs on every test but only on apply of ConfigInterface; other applied
                // steps just store their values.
                if ((action == ApplyConfigurationAction.test) || (action == ApplyConfigurationAction.apply && stepId == @"ConfigInterface"))
                {
                    busLink();
                }
            }
            catch (Exception ex)
            {
                onException(@"ApplyConfigurationItems" + @"Platform", ex);
            }
            return handleApplyConfigurationItemsReturn();
        }

        private void busLink()
        {
            onConsole?.Invoke("----------------bus_link----------------");
            // Missing names become empty strings and whitespace is trimmed, so the list always has
            // cChannels entries in channel order.
            var names = Enumerable.Range(1, SOLNOTECFenverel.cChannels).Select(i => configuration.getString(shadeKey(i))?.Trim() ?? string.Empty).ToList();
            // Linking is skipped when a link already exists for exactly this list; applying twice
            // with the same names calls Link once.
            if (sdIsValid && names.SequenceEqual(sdNames)) return;
            sdIsValid = true;
            sdNames = names;
            fenverel.Link(names);
            onEnd();
        }

        private void Device_onAdd(SOLNOTECBaseDevice device)
        {
            onConsole?.Invoke(@"---------------In Device_onAdd dev.id:" + device.ID + " dev.Name:" + device.Name);
            try
            {
                // When filterPairedDevice returns true the device is not paired; of the rest, only
                // FenverelShade instances are paired and any other type is ignored.
                if (filterPairedDevice(device)) return;
                if (device is FenverelShade shd)
                {
                    var ps = new FenverelPairedShade(this, shd, debugging);
                    establishPairedDevice(ps, device, ps.UxCategory);
                    return;
                }
            }
            catch (Exception ex) { onException(@"Device_onAdd", ex); }
        }

        /// <summary>
        /// SOLNOTECCopy decides how the bytes map to the string handed to sendSerial.
        /// </summary>
        private void Device_onSend(byte[] tx) => sendSerial(SOLNOTECCopy.BytesToString(tx));
    }
}

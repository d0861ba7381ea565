/*
 * Wraps one FenverelShade as a paired cover so that configuration can offer setup actions for it.
 * After the base class applies a step, the shade registers two actions, unless the step is
 * SetupPage or eDict holds entries. It then raises a definition-changed event. Executing those
 * actions calls the shade's goto or save command when licensed.
 */
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.Devices;
using SOLNOTEC.SDK.Platform;
using System.Collections.Generic;

namespace SOLNOTEC.SDK.Fenverel.LinkIT
{
    public class FenverelPairedShade : CPLLCSDKPairedCover
    {
        public FenverelPairedShade(CPLLCSDKPlatform owner, FenverelShade device, bool testing = false) : base(owner, device, testing) { shade = device; }

        private readonly FenverelShade shade;

        protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            onConsole?.Invoke($"-------------------ApplyConfigurationItems FenverelPairedShade {shade.Name} {action} {stepId}-------------------");
            var r = base.ApplyConfigurationItems(action, stepId, values);
            // Returning here skips registering the actions, so they are added only on steps other
            // than SetupPage and only while eDict is empty; the base result is passed through
            // unchanged either way.
            if (stepId == @"SetupPage" || eDict.Count > 0) return r;
            SOLNOTECAction.SQ(this, @"setupGoto", @"{{NAV}}|//SetupInfoPage|\page").onExecuted = goto_;
            SOLNOTECAction.SQ(this, @"setupSave", @"{{NAV}}|//|\pages\command(@,""save@"")").onExecuted = save_;
            base.RaiseDefinitionChangedEvent();
            return r;
        }

        /// <summary>
        /// Both handlers ignore key and values; when isLicensed is false the call is still logged
        /// but nothing reaches the shade.
        /// </summary>
        private void goto_(string key, IDictionary<string, DriverEntityValue> values) { onConsole?.Invoke(@"---------------------" + shade.Name + @" goto_---------------------"); if (isLicensed) shade.setGoto(); }

        private void save_(string key, IDictionary<string, DriverEntityValue> values) { onConsole?.Invoke(@"---------------------" + shade.Name + @" save_---------------------"); if (isLicensed) shade.setSave(); }
    }
}

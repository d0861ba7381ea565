/*
 * Offers two optional sequence actions, keyed by getCA() plus " - Custom On" or " - Custom Off".
 * Their only effect is to report true or false through onValueChanged. The on and off button
 * descriptors supply the text used in the action names. Each time establishActions runs, the
 * settings' hasFeedbackActions flag decides whether the actions are added or removed.
 */
namespace SOLNOTEC.SDK.Extension
{
    using SOLNOTEC.BaseClass;

    using System;

    public class CPLLCSDKExtensionUIFeedback : CPLLCSDKExtensionUIBase
    {
        public const int totalIDs = 0;
        public Action<bool> onValueChanged;
        /// <summary>
        /// Button descriptors whose text labels the custom on and off actions.
        /// </summary>
        private CPLLCSDKUIXButton _on;
        private CPLLCSDKUIXButton _off;

        public CPLLCSDKExtensionUIFeedback(
            ICPLLCOwner owner,
            SOLNOTECBaseDevice device,
            CPLLCSDKDeviceSettings settings,
            int id,
            CPLLCSDKUIXButton on,
            CPLLCSDKUIXButton off
        )
        {
            this.setOwner(owner);
            this.setBaseDevice(device);
            this.setSettings(settings);
            // Reads the cover type back from the settings set two lines above, so setSettings must
            // come first.
            this.setCoverType(this.getSettings().coverType);
            this.setId(id);
            this.setOn(on);
            this.setOff(off);
            this.Prefix = "UI - ";
        }

        private CPLLCSDKUIXButton getOn() => this._on;

        private void setOn(CPLLCSDKUIXButton b) => this._on = b;

        private CPLLCSDKUIXButton getOff() => this._off;

        private void setOff(CPLLCSDKUIXButton b) => this._off = b;

        /// <summary>
        /// Action key for the custom on action; establishActions also uses it to remove the action,
        /// so it must give the same text on each call.
        /// </summary>
        public string caOn => $"{this.getCA()} - Custom On";

        public string caOff => $"{this.getCA()} - Custom Off";

        public override void Dispose()
        {
            onConsole?.Invoke(this.Id + " канvas:" + this.getType() + " Disposing");
        }

        public override void establishProperties()
        {
            onConsole?.Invoke(this.Id + " канvas:" + this.getType() + " Establish Properties");
        }

        public override void establishActions()
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Establishing actions hasFeedBackActions: {this.getSettings().hasFeedbackActions}");
            // With feedback actions turned off, any actions already registered under these keys
            // are removed rather than just skipped, so turning the setting off takes effect on a
            // later call.
            if (!this.getSettings().hasFeedbackActions)
            {
                this.removeAction(this.caOn);
                this.removeAction(this.caOff);
                return;
            }
            // The button text, prefixed with "UI - ", goes to friendlyName together with the
            // settings' cover type to form the shown name.
            this.addSequenceAction(this.caOn, friendlyName(this.getSettings().coverType, "UI - " + this.getOn().text), this.onFeedbackOn);
            this.addSequenceAction(this.caOff, friendlyName(this.getSettings().coverType, "UI - " + this.getOff().text), this.onFeedbackOff);
        }

        /// <summary>
        /// Only logs the state and forwards it; nothing is saved and no event is raised.
        /// </summary>
        protected virtual void handleFeedback(bool state)
        {
            onConsole?.Invoke($"{this.Id} канvas:{this.getType()} Custom On/Off Feedback State: {state}");
            onValueChanged?.Invoke(state);
        }

        private void onFeedbackOn()
        {
            this.handleFeedback(true);
        }

        private void onFeedbackOff()
        {
            this.handleFeedback(false);
        }
    }
}

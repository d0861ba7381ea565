using System;

namespace SOLNOTEC.SDK
{
    /// <summary>
    /// A pair of entity events for a two-state value: <see cref="Update"/> raises the "on" event when the state turns true
    /// and the "off" event when it turns false.
    /// </summary>
    public class SOLNOTECChangeEvent
    {
        private Action<string> _onConsole;
        public Action<string, Exception> onException = null;
        private ICPLLCOwner parentDevice;
        private string onName;
        private string onLabel;
        private string offName;
        private string offLabel;
        private bool state;

        #region Constructor

        /// <summary>Creates (after removing any earlier ones) the events <paramref name="onName"/> and <paramref name="offName"/>.</summary>
        public SOLNOTECChangeEvent(ICPLLCOwner owner, string onName, string onLabel, string offName, string offLabel)
        {
            this.parentDevice = owner;
            this.onName = onName;
            this.onLabel = onLabel;
            this.offName = offName;
            this.offLabel = offLabel;
            this.establishEvents();
        }

        #endregion

        #region Members

        public Action<string> onConsole
        {
            get
            {
                if (!(parentDevice?.isTesting ?? true)) return null;
                return _onConsole;
            }
            set
            {
                this._onConsole = value;
            }
        }

        /// <summary>Registers both events again.</summary>
        public void establishEvents()
        {
            this.onConsole?.Invoke("[SOLNOTECChangeEvent(" + this.onName + "/" + this.offName + ")]: establishEvents() running...");
            SOLNOTECEvent.Remove(this.parentDevice, this.onName);
            SOLNOTECEvent.Remove(this.parentDevice, this.offName);
            new SOLNOTECEvent(this.parentDevice, this.onName, this.onLabel);
            new SOLNOTECEvent(this.parentDevice, this.offName, this.offLabel);
        }

        /// <summary>Raises the event for <paramref name="state"/> if it differs from the last one (initially false).</summary>
        public void Update(bool state)
        {
            if (state == this.state) return;
            this.state = state;
            string name = state ? this.onName : this.offName;
            this.onConsole?.Invoke("[SOLNOTECChangeEvent(" + name + ")]: Update(" + state + ") triggering");
            try
            {
                this.parentDevice.Events[name].Trigger();
            }
            catch (Exception e)
            {
                this.onException?.Invoke("[SOLNOTECChangeEvent(" + name + ")]: Trigger failed", e);
            }
        }

        #endregion
    }
}

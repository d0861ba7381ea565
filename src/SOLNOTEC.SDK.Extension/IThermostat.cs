namespace SOLNOTEC.SDK.Extension
{
    using SOLNOTEC.BaseClass;

    using System;

    /// <summary>
    /// The thermostat control of an HVAC page, whatever its value type (<see cref="CPLLCSDKExtensionUIThermostat{T}"/>
    /// with <c>double</c> or <c>long</c>).
    /// </summary>
    public interface IThermostat : IDisposable
    {
        #region Callbacks

        Action<string> onConsole { get; set; }

        Action<string, Exception> onException { get; set; }

        Action onHeatSetpointChanged { get; set; }

        Action onCoolSetpointChanged { get; set; }

        Action onAutoSetpointChanged { get; set; }

        #endregion

        #region Values

        /// <summary>Label of the current mode.</summary>
        string getLabel();

        /// <summary>Icon of the current mode.</summary>
        string getIcon();

        /// <summary>The current setpoint as a double.</summary>
        double getDouble();

        /// <summary>The current setpoint as a long.</summary>
        long getLong();

        void setMode(string mode, bool trigger = true);

        #endregion

        #region Lifecycle

        void establishAttributes();

        void retrieveAttributes();

        void establishProperties(SOLNOTECRange heat, SOLNOTECRange cool);

        void removeProperties();

        void establishActions();

        void establishEvents();

        string createUI(int indent);

        void initializeUI();

        void updateDeviceValues();

        void updateUI(bool visible = true, bool enabled = true);

        #endregion
    }
}

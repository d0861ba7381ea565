using System;

using Crestron.DeviceDrivers.SDK.EntityModel;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// A device adapter: links a SOLNOTEC device to its owner's entity.
    /// </summary>
    public interface ICPLLCDevice : IDisposable
    {
        Action<string> onConsole { get; set; }

        void Link();

        void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func);

        void RetrieveAttributes();

        void handleInitialization();

        void update();
    }

    /// <summary>
    /// A device adapter with properties, actions, events and a UI.
    /// </summary>
    public interface ICPLLCDeviceExtension
    {
        void establishProperties();

        void establishActions();

        void establishEvents();

        void updateUIInitialize();

        void updateUI();
    }
}

/*
 * Defines what a platform extension provides: console and exception events, license, testing and
 * UX category state, handlers for license, debug and disconnect notices, device updates, and calls
 * to trigger with a user, update and link.
 */
using System;

using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Platform.Interfaces
{
    public delegate void sendString(string str);
    public delegate void sendException(string area, Exception ex);

    public interface IPlatformExtension : IDisposable
    {
        event sendString onExtensionConsole;
        event sendException onExtensionException;

        bool isLicensed { get; set; }
        bool isTesting { get; set; }
        
        DeviceUxCategory UxCategory { get; set; }

        void onLicenseStateChanged(bool state);
        void onDebuggingStateChange(bool state);
        void onPlatformDisconnect();

        void updateDevice(SOLNOTECBaseDevice device);

        void Trigger(string user);
        void Update();
        void Link();
    }

}

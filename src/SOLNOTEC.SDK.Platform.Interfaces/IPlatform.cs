/*
 * Declares the events a platform raises for license and debug changes and on disconnect.
 */
namespace SOLNOTEC.SDK.Platform.Interfaces
{
    public delegate void sendBool(bool state);
    public delegate void sendNothing();

    public interface IPlatform
    {
        event sendBool onPlatformLicense;
        event sendBool onPlatformDebug;
        event sendNothing onPlatformDisconnect;
    }
}

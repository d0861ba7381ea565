// Stand-in for Crestron's SDK (Crestron Home / Device Driver SDK), written from the project's callers.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Crestron.SimplSharp
{
    // Console of the processor: here standard output, printed literally.
    public static class CrestronConsole
    {
        public static void PrintLine(string message) => Console.Out.WriteLine(message);
    }

    // Error log of the processor: here standard error, printed literally.
    public static class ErrorLog
    {
        public static void Error(string message) => Console.Error.WriteLine("Error: " + message);

        public static void Warn(string message) => Console.Error.WriteLine("Warning: " + message);

        public static void Exception(string message, System.Exception ex) =>
            Console.Error.WriteLine("Exception: " + message + (ex == null ? string.Empty : Environment.NewLine + ex));
    }

    public static class CrestronEthernetHelper
    {
        public enum ETHERNET_PARAMETER_TO_GET { GET_MAC_ADDRESS }

        // MAC of this machine: adapter n is the n-th interface that is up, not loopback and has a hardware address.
        // Format "xx.xx.xx.xx.xx.xx" (lower-case hex, dot-separated); empty string if there is none.
        public static string GetEthernetParameter(ETHERNET_PARAMETER_TO_GET parameter, short adapterId)
        {
            if (parameter != ETHERNET_PARAMETER_TO_GET.GET_MAC_ADDRESS || adapterId < 0) return string.Empty;
            try
            {
                byte[] mac = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .Select(n => n.GetPhysicalAddress().GetAddressBytes())
                    .Where(b => b.Length > 0 && b.Any(x => x != 0))
                    .Skip(adapterId)
                    .FirstOrDefault();
                return mac == null ? string.Empty : string.Join(".", mac.Select(b => b.ToString("x2")));
            }
            catch (NetworkInformationException) { return string.Empty; }
        }
    }
}

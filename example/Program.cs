// The host's part (what Crestron Home does), driving the Fenverel LinkIT platform through the Crestron stand-in:
//   dotnet run --project example -- --channel COM1 --names "Kitchen,,Office" [--key KEY] [--debug] open:3 close:3 goto:3 save:3
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Fenverel.LinkIT;
using SOLNOTEC.Support;
using static Crestron.DeviceDrivers.SDK.EntityModel.DataDrivenConfigurationController;

static class Program
{
    /// <summary>
    /// Maps the verb before the colon in a command such as "open:3" to the command id passed to
    /// InvokeCommand. A verb missing from this map makes the command print "no such shade command".
    /// </summary>
    static readonly Dictionary<string, string> actions = new Dictionary<string, string>
    {
        ["open"] = "Services.Open", ["close"] = "Services.Close", ["stop"] = "Services.Stop",
        ["tiltopen"] = "Services.TiltOpen", ["tiltclose"] = "Services.TiltClose", ["goto"] = "setupGoto", ["save"] = "setupSave"
    };

    /// <summary>
    /// Time of the last frame Bus printed. It starts at launch, so if nothing is sent, the wait at
    /// the end of Main ends one second after start.
    /// </summary>
    static DateTime lastTx = DateTime.Now;

    /// <summary>The serial port of the processor: prints each frame as hex.</summary>
    class Bus : IDriverEntityTransport
    {
        /// <summary>
        /// Called through the transport that Main gives the configuration controller. Each frame
        /// stamps lastTx, which keeps the final wait going until a full second passes with no
        /// sends.
        /// </summary>
        public void Send(string channelId, string data)
        {
            lastTx = DateTime.Now;
            Console.WriteLine($"TX [{channelId}] {SOLNOTECDump.Hex("", data)}");
        }
    }

    /// <summary>
    /// Returns the value after the option name and removes both entries, so that only command words
    /// are left in args for the loop at the end of Main. For example, ["--channel","COM1","open:3"]
    /// returns "COM1" and leaves ["open:3"].
    /// </summary>
    static string option(List<string> args, string name, string fallback = null)
    {
        int i = args.IndexOf(name);
        // If the name is absent, or is the last entry and has no value, the fallback is returned
        // and nothing is removed. A trailing name therefore stays in args and is later reported as
        // an unknown command.
        if (i < 0 || i + 1 >= args.Count) return fallback;
        string value = args[i + 1];
        args.RemoveRange(i, 2);
        return value;
    }

    static int Main(string[] argv)
    {
        var args = argv.ToList();
        string channel = option(args, "--channel");
        string key = option(args, "--key");
        // Empty entries are kept in place. "Kitchen,,Office" gives three names, so ShadeID2 is
        // filled with an empty string.
        string[] names = option(args, "--names", "Living,Kitchen,Office").Split(',');
        // List.Remove removes the first "--debug" and returns whether it found one, so the flag
        // never reaches the command loop.
        bool debug = args.Remove("--debug");

        string data = Path.Combine(AppContext.BaseDirectory, "data");
        Directory.CreateDirectory(data);
        // The file root is set before the debug flag is touched and before the Platform is built,
        // so both use the folder under the app's data directory.
        SOLNOTECFile.Root = Path.Combine(data, "SOLNOTEC");
        // Creates the empty debug flag file when --debug is given, and deletes a leftover one
        // otherwise. The flag's name is the same as fileNameKey in the base string definitions.
        if (debug) SOLNOTECFile.WriteAtomic(@"\debug", "SOLNOTEC.SDK.Fenverel.LinkIT", "");
        else if (SOLNOTECFile.Exists(@"\debug", "SOLNOTEC.SDK.Fenverel.LinkIT")) SOLNOTECFile.Delete(@"\debug", "SOLNOTEC.SDK.Fenverel.LinkIT");

        var platform = new Platform(new DriverControllerCreationArgs(data), new DriverImplementationResources());
        var config = platform.ConfigurationController;

        Console.WriteLine("== configuration");
        foreach (var step in config.Args.Definition.Steps)
        {
            Console.WriteLine($"step {step.Id}");
            foreach (var item in config.Args.Definition.ItemsOfStep(step.Id))
                Console.WriteLine($"  {item.Id} ({item.Type}) {item.Label}");
        }

        // The transport is installed before any ApplyValues call, so frames sent while configuring
        // are printed by Bus.
        config.SetTransport(new Bus());
        if (channel != null)
        {
            Console.WriteLine($"== serial channel {channel}");
            // Runs only with --channel. It applies the serial channel item on the connection-type
            // step with the Initial action.
            print(config.ApplyValues(ApplyConfigurationAction.Initial, fieldKeys.sg_connectionType,
                new Dictionary<string, DriverEntityValue?> { [fieldKeys.lf_serialChannel] = new DriverEntityValue(channel) }));
        }

        Console.WriteLine("== ConfigInterface");
        var values = new Dictionary<string, DriverEntityValue?>();
        // Always fills ShadeID1 to ShadeID24. Positions past the end of the names list get an
        // empty string; with three names, ShadeID4 to ShadeID24 are empty.
        for (int i = 1; i <= 24; i++) values["ShadeID" + i] = new DriverEntityValue(i <= names.Length ? names[i - 1] : string.Empty);
        if (key != null) values[fieldKeys.lf_licenseKey] = new DriverEntityValue(key);
        print(config.ApplyValues(ApplyConfigurationAction.apply, "ConfigInterface", values));

        var subs = platform.SubControllers;
        // Every step of every sub controller is applied with an empty value set, so each one runs
        // its apply path with its defaults.
        foreach (var sub in subs.Values)
            foreach (var step in sub.ConfigurationController.Args.Definition.Steps)
                print(sub.ConfigurationController.ApplyValues(ApplyConfigurationAction.apply, step.Id, new Dictionary<string, DriverEntityValue?>()));

        Console.WriteLine("== managed devices");
        // The managed-device map is looked up in the sub controllers by the same key. "licensed"
        // prints empty when the entity does not implement ICPLLCOwner.
        foreach (var device in (IDictionary<string, PlatformManagedDevice>)platform.GetPropertyValue(CPLLCSDKStringDefinitions.pf_ManagedDevices))
            Console.WriteLine($"{device.Key}: {device.Value.Name} ({device.Value.UxCategory}) licensed: {(subs[device.Key].Entity as ICPLLCOwner)?.isLicensed}");

        foreach (string command in args)
        {
            string[] part = command.Split(':');
            // Only a two-part command with a known verb gets an id. Because of short-circuiting,
            // part[1] is read only when the split gave exactly two parts.
            string id = part.Length == 2 && actions.ContainsKey(part[0]) ? actions[part[0]] : null;
            // The shade number is appended to a fixed prefix to form the sub-controller key. For
            // example, "close:3" looks up the key ending "_ch_3" and invokes "Services.Close".
            if (id == null || !subs.TryGetValue("fenverel_ch_" + part[1], out var sub)) { Console.WriteLine($"{command}: no such shade command"); continue; }
            try
            {
                // The command is invoked with no parameters. A KeyNotFoundException is reported as
                // a command that this shade does not offer.
                object result = sub.Entity.InvokeCommand(id, new Dictionary<string, DriverEntityValue>());
                Console.WriteLine($"{command}: {id} -> {result ?? "no result"}, CoverState {sub.Entity.GetPropertyValue("CoverState") ?? "-"}");
            }
            catch (KeyNotFoundException) { Console.WriteLine($"{command}: {id} is not offered by this shade"); }
        }

        while (DateTime.Now - lastTx < TimeSpan.FromSeconds(1)) Thread.Sleep(100);
        // Runs after the quiet-second wait, so the CoverState printed here reflects frames sent by
        // the commands above.
        foreach (var sub in subs.Values) Console.WriteLine($"{sub.ControllerId}: CoverState {sub.Entity.GetPropertyValue("CoverState") ?? "-"}");
        platform.Dispose();
        return 0;
    }

    /// <summary>
    /// Prints only when ApplyValues returned errors; a null result prints nothing.
    /// </summary>
    static void print(ConfigurationItemErrors errors)
    {
        if (errors != null) Console.WriteLine($"errors: {errors.Message}");
    }
}

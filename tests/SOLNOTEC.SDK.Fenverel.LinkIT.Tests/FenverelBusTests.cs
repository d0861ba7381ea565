/*
 * Drives SOLNOTECFenverel directly, with its three callbacks feeding test lists: onSend turns each
 * packet into a hex string, onAdd collects the shades Link creates and onError collects refused
 * commands. Link queues one packet for each of the 24 channels, and shade commands queue behind
 * them. waitFor has to poll because packets reach onSend after the calls that queue them have
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SOLNOTEC.Devices;
using Xunit;

namespace SOLNOTEC.SDK.Fenverel.LinkIT.Tests
{
    /// <summary>The bus job: SOLNOTECFenverel as the platform drives it.</summary>
    public class FenverelBusTests
    {
        /// <summary>
        /// Formats bytes as upper-case two-digit hex joined by spaces, e.g. { 0x67, 0x0A } gives
        /// "67 0A", the form every packet assertion compares against.
        /// </summary>
        static string hex(byte[] b) { return string.Join(" ", b.Select(x => x.ToString("X2"))); }

        static List<string> waitFor(List<string> sent, int count)
        {
            // Polls up to 200 times at 50 ms, about 10 s, and returns early once count packets are
            // in. The copy is taken under the same lock onSend writes with, so later packets can't
            // change it.
            for (int i = 0; i < 200 && sent.Count < count; i++) Thread.Sleep(50);
            lock (sent) return sent.ToList();
        }

        [Fact]
        public void Link_sends_add_or_delete_per_channel_then_shade_commands_in_order()
        {
            var sent = new List<string>();
            var added = new List<FenverelShade>();
            var errors = new List<string>();
            using (var bus = new SOLNOTECFenverel())
            {
                bus.onSend = b => { lock (sent) sent.Add(hex(b)); };
                bus.onAdd = d => added.Add((FenverelShade)d);
                bus.onError = errors.Add;

                var names = new string[24];
                // Names are indexed from 0 but channels from 1, and a whitespace-only name makes
                // no shade: slots 0, 7 and 11 give channels 1, 8 and 12, while slot 2 gives none.
                names[0] = "Kitchen"; names[2] = " "; names[7] = "Office"; names[11] = "Hall";
                bus.Link(names);

                Assert.Equal(new[] { 1, 8, 12 }, added.Select(s => s.Channel));
                Assert.Equal("Office", added[1].Name);

                added[1].setOpen();
                added[2].setGoto();
                added[2].setSave();
                // Channels 25 and 0 lie outside 1 to 24, so each adds an error and no packet: 24
                // link packets plus the three shade commands give 27.
                bus.send(25, FenverelCommand.Stop);
                bus.send(0, FenverelCommand.Stop);

                var packets = waitFor(sent, 27);
                Assert.Equal(27, packets.Count);
                Assert.Equal("67 00 01 AA CC", packets[0]);
                Assert.Equal("67 00 02 AB CE", packets[1]);
                Assert.Equal("67 00 03 AB CF", packets[2]);
                Assert.Equal("67 00 08 AA C5", packets[7]);
                Assert.Equal("67 01 01 AB CC", packets[8]);
                Assert.Equal("67 02 08 AB C6", packets[23]);
                Assert.Equal("67 00 08 DD B2", packets[24]);
                Assert.Equal("67 01 04 AD CF", packets[25]);
                Assert.Equal("67 01 04 AC CE", packets[26]);
                Assert.Equal(2, errors.Count);
            }
        }
    }
}

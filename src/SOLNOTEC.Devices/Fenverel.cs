using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;

namespace SOLNOTEC.Devices
{
	/// <summary>
	/// Fenverel RS-485 shade driver. Each packet is 5 bytes: header 0x67, bus, offset,
	/// operation and an XOR checksum. Channels are 1..24; bus = (channel - 1) / 8 and the
	/// offset is 1..8. Packets are queued and handed to onSend one at a time, with a pause
	/// of cTxPacing ms after each.
	/// </summary>
	public class SOLNOTECFenverel : SOLNOTECBaseActions
	{
		/// <summary>Number of channels, 1..24.</summary>
		public const int cChannels = 24;
		/// <summary>Pause in ms after each transmitted packet.</summary>
		public const int cTxPacing = 250;
		/// <summary>Packet header byte.</summary>
		public const byte cHeader = 0x67;

		/// <summary>Raised with each packet to transmit.</summary>
		public Action<byte[]> onSend;

		bool linked;
		PCQueue<byte[]> txQueue;
		readonly List<FenverelShade> shades = new List<FenverelShade>();

		/// <summary>Instantiates the driver (inert until Link).</summary>
		public SOLNOTECFenverel()
		{

		}

		/// <summary>True while linked.</summary>
		public bool isLinked { get { return this.linked; } }

		void setLinked(bool b) { this.linked = b; }

		/// <summary>Snapshot of the attached shades (guarded by lock(shades)).</summary>
		public IEnumerable<FenverelShade> Shades { get { lock (this.shades) { return this.shades.ToList(); } } }

		/// <summary>Driver description.</summary>
		public override string ToString()
		{
			return "Fenverel RS-485 Shade Driver";
		}

		/// <summary>Releases device resources.</summary>
		public override void Dispose()
		{
			if (onConsole != null) onConsole("Dispose()");

			UnLink();
			base.Dispose();
		}

		/// <summary>
		/// Links: starts the transmit queue, sends Add for each named channel and Delete for
		/// each blank one, then raises onAdd for every created shade.
		/// </summary>
		public void Link(IList<string> names)
		{
			if (onConsole != null) onConsole(String.Format("Link({0})", names == null ? (int?)null : names.Count));

			try
			{
				UnLink();

				if (onBegin != null) onBegin();

				this.txQueue = new PCQueue<byte[]>("Fenverel.Receive", ThreadPriority.Normal, 500);
				this.txQueue.onDequeued += transmit;
				setLinked(true);

				for (int i = 1; i <= cChannels; i++)
				{
					string name = names != null && i <= names.Count ? (names[i - 1] ?? string.Empty).Trim() : string.Empty;
					bool present = name.Length > 0;
					if (onConsole != null) onConsole(String.Format("Add({0}) {1}", i, name));
					send(i, present ? FenverelCommand.Add : FenverelCommand.Delete);
					if (present)
					{
						FenverelShade shade = new FenverelShade(this, i, name);
						shade.onConsole = this.onConsole;
						lock (this.shades) { this.shades.Add(shade); }
					}
				}

				foreach (var shade in this.Shades) { if (onAdd != null) onAdd(shade); }

				if (onEnd != null) onEnd();
			}
			catch (Exception ex)
			{
				if (onException != null) onException("Link()", ex);
			}
		}

		/// <summary>Routes the driver's and every shade's trace lines to the given logger.</summary>
		public void setConsole(Action<string> console)
		{
			this.onConsole = console;
			if (this.onConsole != null) this.onConsole("setConsole()");

			foreach (var shade in this.Shades) shade.onConsole = console;
		}

		/// <summary>Tears down the link.</summary>
		public void UnLink()
		{
			if (onConsole != null) onConsole("UnLink()");

			setLinked(false);
			if (this.txQueue != null) this.txQueue.Dispose();
			this.txQueue = null;

			lock (this.shades) { this.shades.Clear(); }
		}

		/// <summary>
		/// Sends one command to one channel. A channel outside 1..24 is reported through onError.
		/// </summary>
		public void send(int channel, FenverelCommand command)
		{
			if (onConsole != null) onConsole("send(" + channel + ", " + command + ")");

			try
			{
				if (channel < 1 || channel > cChannels)
				{
					if (this.onError != null) this.onError("bad Fenverel channel " + channel + " — driver addresses 1.." + cChannels + " (must be explicit, no hardcoded shade)");
					return;
				}

				byte[] packet = Packet(channel, command);
				if (this.txQueue == null || !this.txQueue.TryEnqueue(packet))
				{
					if (onConsole != null) onConsole("send(" + channel + ", " + command + ") dropped — tx queue unavailable");
				}
			}
			catch (Exception ex)
			{
				if (this.onException != null) this.onException("send()", ex);
			}
		}

		/// <summary>
		/// Composes the wire packet for one channel and command:
		/// 0x67, bus, offset, operation, XOR of the first four bytes.
		/// </summary>
		public static byte[] Packet(int channel, FenverelCommand command)
		{
			byte[] p = new byte[5];
			p[0] = cHeader;
			p[1] = (byte)((channel - 1) / 8);
			// Offset 0 is not valid: channels that are multiples of 8 use offset 8.
			p[2] = (byte)(channel % 8);
			if (p[2] == 0) p[2] = 8;
			p[3] = (byte)command;
			p[4] = (byte)(p[0] ^ p[1] ^ p[2] ^ p[3]);
			return p;
		}

		void transmit(byte[] b)
		{
			if (onConsole != null) onConsole("tx " + SOLNOTECDump.Hex("", b));

			try
			{
				if (this.onSend != null) this.onSend(b);
				Thread.Sleep(cTxPacing);
			}
			catch (Exception ex)
			{
				if (this.onException != null) this.onException("tx", ex);
			}
		}
	}

	/// <summary>
	/// One Fenverel shade on the bus. Open, close, stop, tilt, goto and save are sent
	/// through the driver for this shade's channel.
	/// </summary>
	public class FenverelShade : SOLNOTECCoverDevice
	{
		readonly SOLNOTECFenverel shadeDriver;
		int shadeChannel;

		internal FenverelShade(SOLNOTECFenverel driver, int channel, string name)
		{
			this.shadeDriver = driver;

			setChannel(channel);

			ID = "fenverel_ch_" + channel;
			Address = string.Format("{0}", channel);
			SerialNumber = ID;
			Manufacturer = "Fenverel";
			Model = "RS-485 Shade";

			Name = name;
			Category = SOLNOTECCoverCat.shade;
			isAvailable = true;
			hasStop = true;
			hasOpenTilt = true;
			hasCloseTilt = true;
		}

		/// <summary>Channel number, 1..24.</summary>
		public int Channel { get { return this.shadeChannel; } }

		void setChannel(int c) { this.shadeChannel = c; }

		/// <summary>Sends Up for this shade's channel.</summary>
		public override void setOpen()
		{
			if (onConsole != null) onConsole("setOpen(" + Channel + ")");

			this.shadeDriver.send(Channel, FenverelCommand.Up);
		}

		/// <summary>Sends Down for this shade's channel.</summary>
		public override void setClose()
		{
			if (onConsole != null) onConsole("setClose(" + Channel + ")");

			this.shadeDriver.send(Channel, FenverelCommand.Down);
		}

		/// <summary>Sends Stop for this shade's channel.</summary>
		public override void setStop()
		{
			if (onConsole != null) onConsole("setStop(" + Channel + ")");

			this.shadeDriver.send(Channel, FenverelCommand.Stop);
		}

		/// <summary>Sends TiltUp for this shade's channel.</summary>
		public override void setTiltOpen()
		{
			if (onConsole != null) onConsole("setTiltOpen(" + Channel + ")");

			this.shadeDriver.send(Channel, FenverelCommand.TiltUp);
		}

		/// <summary>Sends TiltDown for this shade's channel.</summary>
		public override void setTiltClose()
		{
			if (onConsole != null) onConsole("setTiltClose(" + Channel + ")");

			this.shadeDriver.send(Channel, FenverelCommand.TiltDown);
		}

		/// <summary>
		/// Sends Goto for this shade's channel.
		/// </summary>
		public void setGoto()
		{
			if (onConsole != null) onConsole("setGoto(" + Channel + ")");

			this.shadeDriver.send(Channel, FenverelCommand.Goto);
		}

		/// <summary>Sends Save for this shade's channel.</summary>
		public void setSave()
		{
			if (onConsole != null) onConsole("setSave(" + Channel + ")");

			this.shadeDriver.send(Channel, FenverelCommand.Save);
		}
	}
}

/*
 * Pairs an id with a name, both starting as empty strings. ToString joins them with a colon, so id
 * "3" and name "Guest" print as 3:Guest.
 */
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.Extensions;
using Crestron.DeviceDrivers.SDK.Extensions.Network.WebSocket.Client;
using Crestron.DeviceDrivers.SDK.UI;
using Crestron.DeviceDrivers.SDK.UI.Base;
using Crestron.DeviceDrivers.SDK.UI.Metadata;
using Crestron.DeviceDrivers.SDK.Reflection;
using Crestron.SimplSharp;

namespace SOLNOTEC.BaseClass {
	public class SOLNOTECLockUser {
		private string _id = string.Empty;
		private string _name = string.Empty;

		public SOLNOTECLockUser() { }

		public string id {
			get { return _id; }
			set { _id = value; }
		}

		public string name {
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// An empty id or name still prints the colon, for example ":Guest".
		/// </summary>
		public override string ToString() {
			return id + ":" + name;
		}
	}
}

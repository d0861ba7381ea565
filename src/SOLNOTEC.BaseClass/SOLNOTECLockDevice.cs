/*
 * Adds lock capability flags, a user list and three bounded settings to the tri-state device, with
 * empty virtual commands for a subclass to override. Each setting is a SOLNOTECRange whose min,
 * max and step describe the allowed values and whose value holds the current one. The setters take
 * a long and do nothing in the base. They neither clamp to the range nor write back value, so an
 * override must do both if the properties are to follow.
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
	public class SOLNOTECLockDevice : SOLNOTECTriStateDevice {
		private bool _hasAutoLock;
		private bool _hasPrivacyMode;
		private bool _hasVolume;
		private bool _hasTracking;
		private bool _hasPinCodes;
		private bool _hasDoorbell;
		private bool _hasOverride;
		private bool _isJammed;

		/// <summary>
		/// Starts as an empty list rather than null, so callers can add users straight away. The
		/// setter replaces the whole list object.
		/// </summary>
		private System.Collections.Generic.List<SOLNOTECLockUser> _users = new System.Collections.Generic.List<SOLNOTECLockUser>();

		private bool _autoLockEnabled;
		/// <summary>
		/// The auto-lock delay and the wrong-PIN limit both allow 0 to 10 in steps of 1, starting
		/// at 0. Volume allows 0 to 100. The long passed to each setter is not checked against
		/// these bounds here.
		/// </summary>
		private SOLNOTECRange _autoLockDelay = new SOLNOTECRange {
			min = 0, max = 10, step = 1, value = 0
		};

		private bool _privacyModeEnabled;
		private SOLNOTECRange _wrongPinCodeLimit = new SOLNOTECRange {
			min = 0, max = 10, step = 1, value = 0
		};
		private SOLNOTECRange _volume = new SOLNOTECRange {
			min = 0, max = 100, step = 1, value = 0
		};

		public SOLNOTECLockDevice() { }

		public bool hasAutoLock {
			get { return _hasAutoLock; }
			set { _hasAutoLock = value; }
		}

		public bool hasPrivacyMode {
			get { return _hasPrivacyMode; }
			set { _hasPrivacyMode = value; }
		}

		public bool hasVolume {
			get { return _hasVolume; }
			set { _hasVolume = value; }
		}

		public bool hasTracking {
			get { return _hasTracking; }
			set { _hasTracking = value; }
		}

		public bool hasPinCodes {
			get { return _hasPinCodes; }
			set { _hasPinCodes = value; }
		}

		public bool hasDoorbell {
			get { return _hasDoorbell; }
			set { _hasDoorbell = value; }
		}

		public bool hasOverride {
			get { return _hasOverride; }
			set { _hasOverride = value; }
		}

		/// <summary>
		/// Stored state only: setLock and setUnlock do not read or clear it in the base.
		/// </summary>
		public bool isJammed {
			get { return _isJammed; }
			set { _isJammed = value; }
		}

		public System.Collections.Generic.List<SOLNOTECLockUser> users {
			get { return _users; }
			set { _users = value; }
		}

		public bool autoLockEnabled {
			get { return _autoLockEnabled; }
			set { _autoLockEnabled = value; }
		}

		public SOLNOTECRange autoLockDelay {
			get { return _autoLockDelay; }
			set { _autoLockDelay = value; }
		}

		public bool privacyModeEnabled {
			get { return _privacyModeEnabled; }
			set { _privacyModeEnabled = value; }
		}

		public SOLNOTECRange wrongPinCodeLimit {
			get { return _wrongPinCodeLimit; }
			set { _wrongPinCodeLimit = value; }
		}

		public SOLNOTECRange volume {
			get { return _volume; }
			set { _volume = value; }
		}

		public virtual void setLock() { }

		public virtual void setUnlock() { }

		public virtual void setAutoLock(bool enable) { }

		public virtual void setAutoLockDelay(long seconds) { }

		public virtual void setPrivacyMode(bool enable) { }

		public virtual void setWrongPinCodeLimit(long limit) { }

		public virtual void setVolume(long level) { }
	}
}

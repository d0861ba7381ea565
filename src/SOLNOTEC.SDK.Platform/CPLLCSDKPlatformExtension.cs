/*
 * Base for entities that a CPLLCSDKPlatform pairs. Each one is built from the owner's creation
 * arguments and resources, sends console text and exceptions back through its events, and reacts
 * to the platform's license, debug and disconnect notifications. Link, Trigger and updateDevice do
 * nothing here, and Update runs onUpdate.
 */
using System;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.SDK.Platform.Interfaces;
using d = SOLNOTEC.BaseClass.SOLNOTECStringDefinitions;
using s = SOLNOTEC.SDK.Definitions.CPLLCSDKStringDefinitions;

namespace SOLNOTEC.SDK.Platform
{
	public class CPLLCSDKPlatformExtension : CPLLCSDKExtensionBase, IPlatformDevice, IPlatformExtension
	{
		#region public and protected events

		public event sendString onExtensionConsole;

		public event sendException onExtensionException;

		#endregion

		#region private properties

		private CPLLCSDKPlatform _platform;

		internal CPLLCSDKPlatform platform
		{
			get { return _platform; }
			set { _platform = value; }
		}

		private DeviceUxCategory _ux;

		public DeviceUxCategory UxCategory
		{
			get { return _ux; }
			set { _ux = value; }
		}

		#endregion

		#region public and protected methods

		public override void onException(string area, Exception ex)
		{
			onExtensionException?.Invoke(area, ex);
		}

		#endregion

		#region methods

		/// <summary>
		/// Starts licensed and enabled, and establishPairedDevice later overwrites isLicensed with
		/// the platform's state. Construction errors go to onExtensionException, which has no
		/// subscribers yet at this point.
		/// </summary>
		protected CPLLCSDKPlatformExtension(CPLLCSDKPlatform owner, string id) : base(owner.DriverControllerCreationArgs, owner.DriverImplementationResources, id)
		{
			try
			{
				platform = owner;
				onConsole = extensionConsole;
				Settings.isExtension = false;

				isLicensed = true;
				isEnabled = true;
			}
			catch(Exception ex)
			{
				onException(d.ex_platformExtension, ex);
			}
		}

		public virtual void Update()
		{
			onUpdate();
		}

		public virtual void Link()
		{

		}

		public virtual void Trigger(string user)
		{

		}

		public virtual void updateDevice(SOLNOTECBaseDevice device)
		{

		}

		public virtual void onDebuggingStateChange(bool state)
		{
			isTesting = state;
			Settings.isTesting = state;
		}

		public virtual void onPlatformDisconnect()
		{
			stopPolling();
		}

		/// <summary>
		/// isLicensed is set first, so onLicenseExpired (for false) or onIsLicensed (for true) sees
		/// the new value.
		/// </summary>
		public void onLicenseStateChanged(bool state)
		{
			onConsole?.Invoke(string.Format(s.fmt_platformExtensionLicenseChanged, state));

			isLicensed = state;
			if (isLicensed == false)
			{
				onLicenseExpired();
			}
			else
			{
				onIsLicensed();
			}
		}

		private void extensionConsole(string content)
		{
			onExtensionConsole?.Invoke(content);
		}

		#endregion
	}
}

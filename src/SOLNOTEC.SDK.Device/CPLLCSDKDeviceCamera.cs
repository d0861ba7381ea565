/*
 * Exposes a camera device as entity properties and actions on its owner. Link creates the licence
 * properties and then, gated by the device's capability flags, the stream, pan/tilt, zoom, focus,
 * brightness, privacy, power and preset groups. It then raises the definition-changed event,
 * publishes values with Update and starts polling. Action handlers check isLicensed, clamp or
 * convert their inputs, store the target on the device, call its setter and usually call Update
 * again. Update copies device state into the properties in one batch, setting the "Licensed"
 * property from the device's availability. Focus and brightness travel as 0..1 relative values;
 * zoom and pan/tilt stay in device units.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;
using SOLNOTEC.SDK.Definitions;

namespace SOLNOTEC.SDK.Device
{
	// Camera Node
	public class CPLLCSDKDeviceCamera : ICPLLCDevice
	{
		// ---------------------------------------------------------------------
		// Callbacks
		// ---------------------------------------------------------------------
		Action<string> _onConsole;
		/// <summary>
		/// The getter returns the handler only while the owner is testing or there is no owner; the
		/// setter always stores it.
		/// </summary>
		public Action<string> onConsole
		{
			get { return (_owner?.isTesting ?? true) ? _onConsole : null; }
			set { _onConsole = value; }
		}
		public Action<string, Exception> onException;

		internal SOLNOTECCameraDevice _device;
		internal ICPLLCOwner _owner;

		/// <summary>
		/// One-shot timer that sends the stop for a step on devices without native step support. A
		/// later step or moveDirection disposes it, and so does Dispose.
		/// </summary>
		SOLNOTECTimer _tMove;
		/// <summary>
		/// Signature of all stream values as last published. It starts null, so the first
		/// update_Streams always publishes.
		/// </summary>
		string _lastStreams;

		// ---------------------------------------------------------------------
		// Constructors
		// ---------------------------------------------------------------------
		public CPLLCSDKDeviceCamera(ICPLLCOwner owner, SOLNOTECCameraDevice device)
		{
			_owner = owner;
			_device = device;

			if (owner.Settings != null)
			{
				// Turns off the settings' UI flag when the owner has settings.
				owner.Settings.hasUi = false;
			}
		} // end constructor

		// ---------------------------------------------------------------------
		// ICPLLCDevice 
		// ---------------------------------------------------------------------
		public void Link()
		{
			onConsole?.Invoke(string.Format("{0}Linking Camera Node: {1} streams:{2} panTilt:{3} zoom:{4} zoomLevel:{5} focus:{6} focusLevel:{7} bright:{8} presets:{9}", CPLLCID.TAG, _device.Name, _device.streams.Count, _device.hasPanTilt, _device.hasZoom, _device.hasZoomLevel, _device.hasFocus, _device.hasFocusLevel, _device.hasBrightness, _device.presets));

			try
			{
				// Starts false. Update overwrites it with the device's availability, and
				// licenseStateChanged writes it directly. isLicensed requires it to be true
				// together with the owner's licence.
				_owner.Properties["Licensed"] = new SOLNOTECProperty<bool>(_owner, "Licensed", associatedValue: false, editable: true);
				_owner.Properties["CustomSQLLicensed"] = new SOLNOTECProperty<bool>(_owner, "CustomSQLLicensed", associatedValue: false, editable: true) { Value = true };

				// Each set_ call registers a group's properties and actions. Groups whose
				// capability flags are all false are never registered, and the set helper then
				// skips their keys.
				set_Streams();
				if (_device.hasPanTilt || _device.hasOrientation) { set_PanTilt(); }
				if (_device.hasZoom || _device.hasZoomLevel) { set_Zoom(); }
				if (_device.hasFocus || _device.hasFocusLevel || _device.hasAutoFocus) { set_Focus(); }
				if (_device.hasBrightness || _device.hasAutoBrightness) { set_Bright(); }
				if (_device.hasPrivacy) { set_Privacy(); }
				if (_device.hasPower) { set_Power(); }
				if (_device.presets > 0) { set_Presets(); }

				// Raised after every property and action is registered, so the definition the host
				// reads includes all of them.
				_owner.Entity.RaiseDefinitionChangedEvent();

				// Update publishes the current values before polling starts.
				Update();

				_owner.startPolling();
			} catch (Exception e)
			{
				onException?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " exception linking", e);
			}
		} // end Link

		/// <summary>
		/// Writes only the "Licensed" property; the next Update replaces it with the device's
		/// availability.
		/// </summary>
		public void licenseStateChanged(bool state)
		{
			((SOLNOTECProperty<bool>)_owner.Properties["Licensed"]).Value = state;
		}

		public void RetrieveAttributes()
		{
			onConsole?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " RetrieveAttributes");
		} // end RetrieveAttributes

		public void Dispose()
		{
			onConsole?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " disposing");

			// Stops polling before disposing the pending stop timer.
			_owner.stopPolling();
			_tMove?.Dispose();
		} // end Dispose

		public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
		{
			try
			{
				// Cameras without polling add no configuration step. The Camera Polling step is
				// added between beginExtension and endExtension, and failures are reported through
				// onException rather than thrown.
				if (!_device.hasPolling) { return; }

				onConsole?.Invoke(string.Format("{0}ESTABLISH ATTRIBUTES Camera: {1} testing:{2} model:{3} id:{4} owner:{5}", CPLLCID.TAG, _device.Name, _owner.isTesting, _device.Model, _device.ID, _owner));

				_owner.beginExtension(false, false);

				_owner.Configuration.addStep("Camera Polling");
				_owner.Configuration.addPolling(_device);

				_owner.endExtension(func);
			} catch (Exception e)
			{
				onException?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " exception establishing attributes", e);
			}
		} // end establishAttributes

		public void handleInitialization()
		{
			// Starts polling again; Link also calls startPolling.
			try { onConsole?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " handleInitialization"); _owner.startPolling(); } catch (Exception e) { onException?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " handleInitialization", e); }
		} // end handleInitialization

		// ---------------------------------------------------------------------
		// Helpers
		// ---------------------------------------------------------------------
		bool isLicensed()
		{
			// Both the owner's licence and the "Licensed" property must be true. Because Update
			// sets that property from availability, an unavailable camera also fails this check.
			return _owner.isLicensed && ((SOLNOTECProperty<bool>)_owner.Properties["Licensed"]).Value;
		} // end isLicensed

		// Map a continuous value into 0..1 relative to range bounds.
		static double toRelative(SOLNOTECRange range, double value)
		{
			// Example: range 0..200 and value 50 give 0.25. A value of 250 clamps to 1, and a
			// range with zero or negative span gives 0.
			double span = range.max - range.min;
			if (span <= 0) { return 0.0; }
			return Math.Max(0.0, Math.Min(1.0, (value - range.min) / span));
		} // end toRelative

		// Map a 0..1 relative value back into absolute range units.
		static double fromRelative(SOLNOTECRange range, double relative)
		{
			// Example: range 0..200 and relative 0.25 give 50. Out-of-range input is clamped to
			// 0..1 first, so 1.5 gives 200.
			return range.min + (Math.Max(0.0, Math.Min(1.0, relative)) * (range.max - range.min));
		} // end fromRelative

		// Relative range whose step follows the device range's step, or 0.01
		// when the range has no usable step. Step is clamped to <= 1 because
		// the relative range is itself bounded at 1.
		static DriverEntityValueRelativeRange buildRelativeRange(SOLNOTECRange range)
		{
			double span = range.max - range.min;
			// Example: span 200 with step 5 gives 0.025. Step 300 on span 200 gives 1, and a zero
			// step or zero span gives 0.01.
			double relativeStep = (span > 0 && range.step > 0) ? Math.Min(1.0, range.step / span) : 0.01;
			return new DriverEntityValueRelativeRange(step: relativeStep);
		} // end buildRelativeRange

		// Guarded property update - no-ops if the key isn't registered, so
		// capability-gated properties don't need if-wrapping at every call site.
		void set<T>(string key, T value)
		{
			// T must match the type the property was registered with, or the cast throws.
			if (_owner.Properties.ContainsKey(key)) { ((SOLNOTECProperty<T>)_owner.Properties[key]).Value = value; }
		} // end set

		// Shared implementation for the movement actions: dispatches the
		// command to the device in the direction given by `how`.
		void _setMove(SOLNOTECCameraMove how, string action, double pan, double tilt)
		{
			onConsole?.Invoke(string.Format("{0}Camera {1}.{2} how:{3} pan:{4} tilt:{5}", CPLLCID.TAG, _device.Name, how, action, pan, tilt));

			// The command is logged before the licence check, so refused commands still appear in
			// the console.
			if (!isLicensed()) { return; }

			switch (action)
			{
				// ---------------------------------------------------------------
				// step - single increment in the chosen direction; devices
				// without step support move briefly and stop.
				// ---------------------------------------------------------------
				case "step":
					// Disposing the earlier timer stops a pending auto-stop from cutting off this
					// new step.
					_tMove?.Dispose();

					if (_device.hasStep)
					{
						_device.setStep(how, pan, tilt);
						break;
					}

					_device.setMove(how, pan, tilt);
					// Emulates a step: the device starts moving, and the timer later calls
					// setMoveStop for the same direction.
					_tMove = new SOLNOTECTimer(delegate { _device.setMoveStop(how); }, 250, false, true);
					break;

				// ---------------------------------------------------------------
				// moveDirection - cancel any auto-stop, pass through to device.
				// ---------------------------------------------------------------
				case "moveDirection":
					// Cancels a pending step auto-stop, so a continuous move that follows a step
					// is not stopped by it.
					_tMove?.Dispose();

					_device.setMove(how, pan, tilt);
					break;

				// ---------------------------------------------------------------
				// stop
				// ---------------------------------------------------------------
				case "moveStop":						
					// Does not dispose _tMove. A pending step auto-stop still fires after this
					// stop.
					_device.setMoveStop(how);
					break;
			} // end switch
		} // end _setMove

		/// <summary>
		/// Every action gets a "Command" parameter of CommandFunction. Diagonal actions add
		/// panSpeed and tiltSpeed; other actions add one "speed" parameter ranged by panKey, or no
		/// speed when panKey is null, as for focus and brightness. Example: moveLeft with Command
		/// "step" and speed 0.3 calls _setMove(left, "step", 0.3, 0.3).
		/// </summary>
		void set_EntityAction(string key, SOLNOTECCameraMove how, string panKey, bool isDiagonal)
		{
			onConsole?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " definition: " + key);

			_owner.Actions[key] = new SOLNOTECAction(_owner, key);
			_owner.Actions[key].AddEnumParameter<CommandFunction>("Command", "Movement command to be executed");

			if (isDiagonal)
			{
				_owner.Actions[key].AddParameter<double>("panSpeed", null, "panParam", null, true, true, null, null);
				_owner.Actions[key].AddParameter<double>("tiltSpeed", null, "tiltParam", null, true, true, null, null);
			} else if (panKey != null)
			{
				_owner.Actions[key].AddParameter<double>("speed", null, panKey, null, true, true, null, null);
			}

			_owner.Actions[key].Create();
			// The handler is added with +=, after Create.
			_owner.Actions[key].onExecuted += (method, parameters) =>
			{
				// Unpack the command and speed arguments and pass them to
				// _setMove. Defaults (0.5, 0.5) only apply if an action
				// omitted a speed parameter.
				try
				{
					string command = SOLNOTECAction.getString(parameters, "Command");
					double valuePan, valueTilt;

					if (isDiagonal)
					{
						valuePan  = SOLNOTECAction.getDoubleNull(parameters, "panSpeed").GetValueOrDefault(0.5);
						valueTilt = SOLNOTECAction.getDoubleNull(parameters, "tiltSpeed").GetValueOrDefault(0.5);
					} else
					{
						// A single speed drives both axes. A missing speed becomes 0.5.
						valuePan = valueTilt = SOLNOTECAction.getDoubleNull(parameters, "speed").GetValueOrDefault(0.5);
					}

					_setMove(how, command, valuePan, valueTilt);
				} catch (Exception e)
				{
					onException?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " exception " + key, e);
				}
			};
		} // end set_EntityAction

		void set_UI(string key, Action cb)
		{
			// The callback ignores the action's parameters.
			SOLNOTECAction.UI(_owner, key).onExecuted += (method, parameters) =>
			{
				cb();
			};
		} // end set_UI

		// ---------------------------------------------------------------------
		// Streams
		// ---------------------------------------------------------------------
		void set_Streams()
		{
			onConsole?.Invoke(string.Format("{0}Camera {1} set_Streams: count={2}", CPLLCID.TAG, _device.Name, _device.streams.Count));

			// If the device has no streams, skip stream props entirely.
			if (_device.streams.Count == 0) { return; }

			// The node, connector and encoder types are defined before the dictionary properties
			// that hold them are created.
			SOLNOTECTypeDefinition.FromType(_owner, typeof(MediaDeviceNode));
			SOLNOTECTypeDefinition.FromType(_owner, typeof(MediaDeviceConnector));
			SOLNOTECTypeDefinition.FromType(_owner, typeof(MediaStreamEncoder));

			_owner.Properties["Nodes"] = new SOLNOTECProperty<IDictionary<string, MediaDeviceNode>>(_owner, "Nodes", editable: true,
																				displayName: "Nodes");
			_owner.Properties["Connectors"] = new SOLNOTECProperty<IDictionary<string, MediaDeviceConnector>>(_owner, "Connectors", editable: true,
																				displayName: "Connectors");
			_owner.Properties["Encoders"] = new SOLNOTECProperty<IDictionary<string, MediaStreamEncoder>>(_owner, "Encoders", editable: true,
																				displayName: "Encoders");
		} // end set_Streams

		// Map the stream's audioEncoding/videoEncoding strings into the
		// encoding enum. Returns null if the string does not match a known
		// stream encoding.
		static MediaStreamEncoding? toMediaStreamEncoding(string encoding)
		{
			if (string.IsNullOrEmpty(encoding)) return null;
			MediaStreamEncoding parsed;
			// Enum.TryParse also accepts numeric strings, so a digit string parses to the member
			// with that number.
			return Enum.TryParse(encoding, true, out parsed) ? (MediaStreamEncoding?)parsed : null;
		} // end toMediaStreamEncoding

		void update_Streams()
		{
			if (_device.streams.Count == 0) { return; }

			// The id list is used only for the log line; the change check uses the full signature
			// below.
			string newStreams = string.Join(",", _device.streams.Select(s => s.id));
			// every stream value reported below, so that a change to any of them refreshes the streams
			string streamValues = string.Join(",", _device.streams.Select(s => string.Join("|", s.id, s.name, s.url, s.isActive, s.hasAudio, s.bitrate, s.audioEncoding, s.videoEncoding, s.width, s.height, s.frameRate)));
			// Returns early when no reported stream value has changed, so the three properties are
			// rewritten only on a change.
			if (streamValues == _lastStreams) { return; }
			_lastStreams = streamValues;

			onConsole?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " updating streams: " + newStreams);

			// Single node for the camera; content depends on what it produces.
			List<MediaDeviceContentAttribute> contents = _device.streams.Any(s => s.hasAudio)
				? new List<MediaDeviceContentAttribute> { MediaDeviceContentAttribute.Video, MediaDeviceContentAttribute.Audio }
				: new List<MediaDeviceContentAttribute> { MediaDeviceContentAttribute.Video };

			// The camera has one node. Every connector refers to it by this fixed id, and it lists
			// Audio when any stream has audio.
			var nodes = new Dictionary<string, MediaDeviceNode> { { "nodeID000", new MediaDeviceNode(_device.Name, contents) } };

			var connectors = new Dictionary<string, MediaDeviceConnector>();
			var encoders = new Dictionary<string, MediaStreamEncoder>();

			foreach (var stream in _device.streams)
			{
				// Video data is attached only when both width and height are positive.
				MediaStreamVideoData videoConfig = (stream.width > 0 && stream.height > 0)
					? new MediaStreamVideoData(stream.width, stream.height, stream.frameRate, null)
					: null;

				// Connectors and encoders are keyed by stream id. A duplicate id keeps only the
				// last stream.
				connectors[stream.id] = new MediaDeviceConnector(stream.name, "nodeID000",
					null, null, null, MediaDeviceConnectorType.Stream, null, null);

				// Audio is reported only for an active stream that has audio. Bitrate support is
				// claimed only when the bitrate is above 0.
				encoders[stream.id] = new MediaStreamEncoder(
					isEncodingAudio: stream.isActive && stream.hasAudio,
					isEncodingVideo: stream.isActive,
					location: stream.url,
					bitrate: stream.bitrate,
					supportsBitrate: stream.bitrate > 0,
					audioEncoding: toMediaStreamEncoding(stream.audioEncoding),
					videoEncoding: toMediaStreamEncoding(stream.videoEncoding),
					videoData: videoConfig, audioData: null);
			}

			((SOLNOTECProperty<IDictionary<string, MediaDeviceNode>>)_owner.Properties["Nodes"]).Value = nodes;
			((SOLNOTECProperty<IDictionary<string, MediaDeviceConnector>>)_owner.Properties["Connectors"]).Value = connectors;
			((SOLNOTECProperty<IDictionary<string, MediaStreamEncoder>>)_owner.Properties["Encoders"]).Value = encoders;
		} // end update_Streams

		// ---------------------------------------------------------------------
		// PanTilt
		// ---------------------------------------------------------------------
		void set_PanTilt()
		{
			onConsole?.Invoke(string.Format("{0}Camera {1} set_PanTilt: diagonal:{2} orientation:{3}", CPLLCID.TAG, _device.Name, _device.hasDiagonal, _device.hasOrientation));

			// Separate action-parameter ranges for pan (horizontal) and
			// tilt (vertical) speeds.
			_owner.Properties["panParam"]  = new SOLNOTECProperty<DriverEntityValueRelativeRange>(_owner, "panParam",  editable: true) { Value = new DriverEntityValueRelativeRange(0.01) };
			_owner.Properties["tiltParam"] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(_owner, "tiltParam", editable: true) { Value = new DriverEntityValueRelativeRange(0.01) };

			if (_device.hasPanTilt)
			{
				set_EntityAction("moveLeft", SOLNOTECCameraMove.left, "panParam", false);
				set_EntityAction("moveRight", SOLNOTECCameraMove.right, "panParam", false);
				set_EntityAction("moveUp", SOLNOTECCameraMove.up, "tiltParam", false);
				set_EntityAction("moveDown", SOLNOTECCameraMove.down, "tiltParam", false);
			}

			// Diagonal moves require pan/tilt as well as the diagonal flag.
			if (_device.hasPanTilt && _device.hasDiagonal)
			{
				set_EntityAction("moveUpLeft", SOLNOTECCameraMove.upLeft, null, true);
				set_EntityAction("moveUpRight", SOLNOTECCameraMove.upRight, null, true);
				set_EntityAction("moveDownLeft", SOLNOTECCameraMove.downLeft, null, true);
				set_EntityAction("moveDownRight", SOLNOTECCameraMove.downRight, null, true);
			}

			// Absolute positions, limits and PathPanTilt exist only for cameras that report
			// orientation.
			if (!_device.hasOrientation) { return; }

			_owner.Properties["panPosition"] = new SOLNOTECProperty<double>(_owner, "panPosition", null, null, "Degrees", null, false, true, false, null, null);
			_owner.Properties["tiltPosition"] = new SOLNOTECProperty<double>(_owner, "tiltPosition", null, null, "Degrees", null, false, true, false, null, null);

			_owner.Properties["panPositionMin"] = new SOLNOTECProperty<double>(_owner, "panPositionMin", null, null, "Degrees", null, false, true, false, null, null);
			_owner.Properties["panPositionMax"] = new SOLNOTECProperty<double>(_owner, "panPositionMax", null, null, "Degrees", null, false, true, false, null, null);

			_owner.Properties["tiltPositionMax"] = new SOLNOTECProperty<double>(_owner, "tiltPositionMax", null, null, "Degrees", null, false, true, false, null, null);
			_owner.Properties["tiltPositionMin"] = new SOLNOTECProperty<double>(_owner, "tiltPositionMin", null, null, "Degrees", null, false, true, false, null, null);

			_owner.Actions["PathPanTilt"] = new SOLNOTECAction(_owner, "PathPanTilt");
			// The pan and tilt targets are optional, so a caller can move one axis only.
			_owner.Actions["PathPanTilt"].AddParameter<double>("pan", null, null, null, true, true, "Degrees", null);
			_owner.Actions["PathPanTilt"].AddParameter<double>("panSpeed", null, "panParam", null, true, true, null, null);
			_owner.Actions["PathPanTilt"].AddParameter<double>("tilt", null, null, null, true, true, "Degrees", null);
			_owner.Actions["PathPanTilt"].AddParameter<double>("tiltSpeed", null, "tiltParam", null, true, true, null, null);
			_owner.Actions["PathPanTilt"].Create();

			_owner.Actions["PathPanTilt"].onExecuted += PathPanTilt;
		} // end set_PanTilt

		/// <summary>
		/// Example: tilt range -30..90 and a request of 120 give 90. Pan is clamped only when
		/// pan.min ≤ pan.max. A missing axis is passed on as null and left unchanged; both missing
		/// means nothing happens. The targets are stored on the device before setOrientation, so
		/// the Update that follows shows them.
		/// </summary>
		void PathPanTilt(string method, IDictionary<string, DriverEntityValue> parameters)
		{
			try
			{
				double? valuePan = SOLNOTECAction.getDoubleNull(parameters, "pan");
				double? valueTilt = SOLNOTECAction.getDoubleNull(parameters, "tilt");
				// Speeds default to 0.5 when omitted.
				double valueSpeedPan = SOLNOTECAction.getDoubleNull(parameters, "panSpeed").GetValueOrDefault(0.5);
				double valueSpeedTilt = SOLNOTECAction.getDoubleNull(parameters, "tiltSpeed").GetValueOrDefault(0.5);

				onConsole?.Invoke(string.Format("{0}Camera {1} {2} to: {3} {4} licensed:{5}", CPLLCID.TAG, _device.Name, "PathPanTilt", SOLNOTECAction.getDoubleDisplay(valuePan), SOLNOTECAction.getDoubleDisplay(valueTilt), isLicensed()));

				if (!isLicensed() || (valuePan == null && valueTilt == null)) { return; }

				// Clamp inbound values to the device range; pan is left as is
				// when its range is inverted (min > max).
				if (valuePan != null && _device.pan.min <= _device.pan.max)
				{
					valuePan = Math.Max(_device.pan.min, Math.Min(_device.pan.max, valuePan.Value));
				}
				if (valueTilt != null)
				{
					valueTilt = Math.Max(_device.tilt.min, Math.Min(_device.tilt.max, valueTilt.Value));
				}

				if (valuePan != null) { _device.pan.value = valuePan.Value; }
				if (valueTilt != null) { _device.tilt.value = valueTilt.Value; }

				_device.setOrientation(valuePan, valueTilt, valueSpeedPan, valueSpeedTilt);

				Update();
			} catch (Exception e)
			{
				onException?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " exception PathPanTilt", e);
			}
		} // end PathPanTilt

		// ---------------------------------------------------------------------
		// Zoom
		// ---------------------------------------------------------------------
		void set_Zoom()
		{
			onConsole?.Invoke(string.Format("{0}Camera {1} set_Zoom: zoom:{2} zoomLevel:{3} continuous:{4}", CPLLCID.TAG, _device.Name, _device.hasZoom, _device.hasZoomLevel, _device.zoom));

			// Relative range for the zoom speed parameters.
			_owner.Properties["zoomParam"] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(_owner, "zoomParam", editable: true) { Value = new DriverEntityValueRelativeRange(0.01) };

			if (_device.hasZoom)
			{
				set_EntityAction("zoomIn", SOLNOTECCameraMove.zoomIn, "zoomParam", false);
				set_EntityAction("zoomOut", SOLNOTECCameraMove.zoomOut, "zoomParam", false);
			}

			if (!_device.hasZoomLevel) { return; }

			// Absolute zoom level range taken from the device.
			_owner.Properties["zoomLevelRange"] = new SOLNOTECProperty<DriverEntityValueRange>(_owner, "zoomLevelRange", editable: true) { Value = new DriverEntityValueRange(minimumInclusive: _device.zoom.min, maximumInclusive: _device.zoom.max, step: _device.zoom.step) };
			_owner.Properties["zoomLevel"] = new SOLNOTECProperty<double>(_owner, "zoomLevel", rangeSource: "zoomLevelRange", editable: true);

			_owner.Actions["zoomLevelSet"] = new SOLNOTECAction(_owner, "zoomLevelSet");
			_owner.Actions["zoomLevelSet"].AddParameter<double>("value", "zoomLevelRange", null, null, false, false, null, null);
			_owner.Actions["zoomLevelSet"].AddParameter<double>("speed", null, "zoomParam", null, true, true, null, null);
			_owner.Actions["zoomLevelSet"].Create();

			_owner.Actions["zoomLevelSet"].onExecuted += zoomLevelSet;
		} // end set_Zoom

		void zoomLevelSet(string method, IDictionary<string, DriverEntityValue> parameters)
		{
			try
			{
				// The value is clamped before the licence check. Example: range 1..10 and a
				// request of 12 give 10.
				double value = Math.Max(_device.zoom.min, Math.Min(_device.zoom.max,SOLNOTECAction.getDouble(parameters, "value")));
				// The speed stays null when omitted and is passed to setZoom as null.
				double? valueSpeed = SOLNOTECAction.getDoubleNull(parameters, "speed");

				onConsole?.Invoke(string.Format("{0}Camera {1} {2} {3} step:{4} licensed:{5}", CPLLCID.TAG, _device.Name, "zoomLevelSet", value, SOLNOTECAction.getDoubleDisplay(valueSpeed), isLicensed()));

				if (!isLicensed()) { return; }

				// The target is stored before setZoom, so Update publishes it right away.
				_device.zoom.value = value;
				_device.setZoom(value, valueSpeed);

				Update();
			} catch (Exception e)
			{
				onException?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " exception zoomLevelSet", e);
			}
		} // end zoomLevelSet

		// ---------------------------------------------------------------------
		// Focus
		// ---------------------------------------------------------------------
		void set_Focus()
		{
			onConsole?.Invoke(string.Format("{0}Camera {1} set_Focus: focus:{2} focusLevel:{3} auto:{4}", CPLLCID.TAG, _device.Name, _device.hasFocus, _device.hasFocusLevel, _device.hasAutoFocus));

			if (_device.hasFocus)
			{
				// Focus steps have no speed parameter, so _setMove gets the 0.5 default.
				set_EntityAction("focusCloser", SOLNOTECCameraMove.focusCloser, null, false);
				set_EntityAction("focusFarther", SOLNOTECCameraMove.focusFarther, null, false);
			}

			if (_device.hasAutoFocus)
			{
				_owner.Properties["autoFocus"] = new SOLNOTECProperty<bool>(_owner, "autoFocus", editable: true);

				// The auto-focus UI actions update the device's field first and then send the
				// command.
				set_UI("focusTrigger", () => { _device.setFocusTrigger(); });
				set_UI("autoFocusEnable", () => { _device.autoFocus = true; _device.setAutoFocus(true); });
				set_UI("autoFocusDisable", () => { _device.autoFocus = false; _device.setAutoFocus(false); });
			}

			if (!_device.hasFocusLevel) { return; }

			// Focus entity value always uses the 0-1 relative range.
			_owner.Properties["focusParam"] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(_owner, "focusParam", editable: true) { Value = buildRelativeRange(_device.focus) };
			_owner.Properties["focusLevel"] = new SOLNOTECProperty<double>(_owner, "focusLevel", null, null, null, null, false, true, false, null, "focusParam");

			_owner.Actions["focusLevelSet"] = new SOLNOTECAction(_owner, "focusLevelSet");
			_owner.Actions["focusLevelSet"].AddParameter<double>("value", null, "focusParam", null, false, false, null, null);
			_owner.Actions["focusLevelSet"].Create();

			_owner.Actions["focusLevelSet"].onExecuted += focusLevelSet;
		} // end set_Focus

		void focusLevelSet(string method, IDictionary<string, DriverEntityValue> parameters)
		{
			try
			{
				// The relative input becomes device units. Example: focus range 0..1000 and 0.4
				// give 400. Update converts it back to 0.4 for focusLevel.
				double value = fromRelative(_device.focus, SOLNOTECAction.getDouble(parameters, "value"));

				onConsole?.Invoke(string.Format("{0}Camera {1} {2} {3} licensed:{4}", CPLLCID.TAG, _device.Name, "focusLevelSet", value, isLicensed()));

				if (!isLicensed()) { return; }

				_device.focus.value = value;
				_device.setFocus(value);

				Update();
			} catch (Exception e)
			{
				onException?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " exception focusLevelSet", e);
			}
		} // end focusLevelSet

		// ---------------------------------------------------------------------
		// Brightness
		// ---------------------------------------------------------------------
		void set_Bright()
		{
			onConsole?.Invoke(string.Format("{0}Camera {1} set_Bright: bright:{2} auto:{3}", CPLLCID.TAG, _device.Name, _device.hasBrightness, _device.hasAutoBrightness));

			// The auto-brightness controls are registered independently of the brightness level.
			if (_device.hasAutoBrightness)
			{
				_owner.Properties["autoBrightness"] = new SOLNOTECProperty<bool>(_owner, "autoBrightness", editable: true);

				set_UI("autoBrightnessEnable", () => { _device.autoBrightness = true; _device.setAutoBrightness(true); });
				set_UI("autoBrightnessDisable", () => { _device.autoBrightness = false; _device.setAutoBrightness(false); });
			}

			if (!_device.hasBrightness) { return; }

			// The increase and decrease actions have no speed, so _setMove gets 0.5.
			set_EntityAction("brightnessIncrease", SOLNOTECCameraMove.brightnessUp, null, false);
			set_EntityAction("brightnessDecrease", SOLNOTECCameraMove.brightnessDown, null, false);

			_owner.Properties["brightnessParam"] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(_owner, "brightnessParam", editable: true) { Value = buildRelativeRange(_device.brightness) };
			_owner.Properties["brightnessLevel"] = new SOLNOTECProperty<double>(_owner, "brightnessLevel", null, null, null, null, false, true, false, null, "brightnessParam");

			_owner.Actions["brightnessLevelSet"] = new SOLNOTECAction(_owner, "brightnessLevelSet");
			_owner.Actions["brightnessLevelSet"].AddParameter<double>("value", null, "brightnessParam", null, false, false, null, null);
			_owner.Actions["brightnessLevelSet"].Create();

			_owner.Actions["brightnessLevelSet"].onExecuted += brightnessLevelSet;
		} // end set_Bright

		void brightnessLevelSet(string method, IDictionary<string, DriverEntityValue> parameters)
		{
			try
			{
				// Same conversion as focus. Example: brightness range 0..255 and 0.5 give 127.5.
				double value = fromRelative(_device.brightness, SOLNOTECAction.getDouble(parameters, "value"));

				onConsole?.Invoke(string.Format("{0}Camera {1} {2} {3} licensed:{4}", CPLLCID.TAG, _device.Name, "brightnessLevelSet", value, isLicensed()));

				if (!isLicensed()) { return; }

				_device.brightness.value = value;
				_device.setBrightness(value);

				Update();
			} catch (Exception e)
			{
				onException?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " exception brightnessLevelSet", e);
			}
		} // end brightnessLevelSet

		// ---------------------------------------------------------------------
		// Privacy
		// ---------------------------------------------------------------------
		void set_Privacy()
		{
			onConsole?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " set_Privacy");

			_owner.Properties["isPrivacy"] = new SOLNOTECProperty<bool>(_owner, "isPrivacy", editable: true);

			// Each action sets the field the next Update publishes, then sends the command.
			set_UI("privacyOn", () => { _device.isPrivacy = true; _device.setPrivacy(true); });
			set_UI("privacyOff", () => { _device.isPrivacy = false; _device.setPrivacy(false); });
		} // end set_Privacy

		// Map SOLNOTEC power state enum onto DevicePowerState.
		static DevicePowerState toDevicePowerState(SOLNOTECPowerState state)
		{
			switch (state)
			{
				case SOLNOTECPowerState.off: return DevicePowerState.Off;
				case SOLNOTECPowerState.poweringOn: return DevicePowerState.PoweringOn;
				case SOLNOTECPowerState.poweringOff: return DevicePowerState.PoweringOff;
				// SOLNOTECPowerState.on and any unlisted state map to On.
				default: return DevicePowerState.On;
			}
		} // end toDevicePowerState

		void set_Power()
		{
			onConsole?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " set_Power");

			_owner.Properties["power"] = new SOLNOTECProperty<DevicePowerState>(_owner, "power", editable: true);

			set_UI("powerOn", () => { power(true); });
			set_UI("powerOff", () => { power(false); });
			// Turns on when the camera is off or powering off, and off otherwise; poweringOn
			// therefore toggles to off.
			set_UI("powerToggle", () => { power(_device.power == SOLNOTECPowerState.off || _device.power == SOLNOTECPowerState.poweringOff); });
		} // end set_Power

		void power(bool on)
		{
			onConsole?.Invoke(string.Format("{0}Camera {1} power {2} power:{3}", CPLLCID.TAG, _device.Name, on, _device.power));

			// The state is set to the target before setPower, so the next Update reports on or off
			// at once, not a transitional state.
			_device.power = on ? SOLNOTECPowerState.on : SOLNOTECPowerState.off;
			_device.setPower(on);
		} // end power

		// ---------------------------------------------------------------------
		// Presets
		// ---------------------------------------------------------------------
		void set_Presets()
		{
			onConsole?.Invoke(string.Format("{0}Camera {1} set_Presets: presets:{2} save:{3}", CPLLCID.TAG, _device.Name, _device.presets, _device.hasPresetSave));

			// 1..N integer range for the destination command.
			_owner.Properties["destination"] = new SOLNOTECProperty<DriverEntityValueRange>(_owner, "destination", editable: true) { Value = new DriverEntityValueRange(minimumInclusive: 1, maximumInclusive: _device.presets, step: 1) };

			// String-valued action accepting "1".."N" as Dest.
			_owner.Actions["deviceDestination"] = new SOLNOTECAction(_owner, "deviceDestination");
			_owner.Actions["deviceDestination"].AddParameter<string>("Dest");
			_owner.Actions["deviceDestination"].Create();
			_owner.Actions["deviceDestination"].onExecuted += presetRecall;

			// Save UI only when the device actually advertises save support.
			if (!_device.hasPresetSave) { return; }

			_owner.Actions["presetSaveAction"] = new SOLNOTECAction(_owner, "presetSaveAction");
			_owner.Actions["presetSaveAction"].AddParameter<string>("Dest");
			_owner.Actions["presetSaveAction"].AddParameter<string>("LinkNode", null, null, null, true, true, null, null);
			_owner.Actions["presetSaveAction"].AddReturn<SceneControllerSceneSaveResult>();
			_owner.Actions["presetSaveAction"].Create();
			// Assigned rather than added because this handler returns the save result; assigning
			// replaces any earlier handler.
			_owner.Actions["presetSaveAction"].onExecute = presetSave;
		} // end set_Presets

		// Parse a preset token into a 1-based preset number, validating
		// against _device.presets. Returns 0 when the input is non-numeric
		// or out of range (caller treats 0 as "no-op").
		int parsePresetIndex(string token)
		{
			// Example with 6 presets: "3" gives 3, while "7", "0" and "abc" all give 0.
			int index;
			if (!int.TryParse(token, out index)) { return 0; }
			if (index < 1 || index > _device.presets) { return 0; }
			return index;
		} // end parsePresetIndex

		void presetRecall(string method, IDictionary<string, DriverEntityValue> parameters)
		{
			try
			{
				int index = parsePresetIndex(SOLNOTECAction.getString(parameters, "Dest"));

				onConsole?.Invoke(string.Format("{0}Camera {1} {2} dest:{3} licensed:{4}", CPLLCID.TAG, _device.Name, "deviceDestination", index, isLicensed()));

				// An unlicensed call or an invalid destination is dropped silently; nothing is
				// reported to the caller.
				if (!isLicensed() || index == 0) { return; }

				_device.setPresetRecall(index);
			} catch (Exception e)
			{
				onException?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " exception presetRecall", e);
			}
		} // end presetRecall

		/// <summary>
		/// Unlike recall, save reports its outcome. Unlicensed gives Denied, an out-of-range
		/// destination gives Invalid with a message such as "Destination must be 1 - 6", and
		/// success returns the parsed index, so "03" comes back as "3". The LinkNode parameter is
		/// not read.
		/// </summary>
		object presetSave(string method, IDictionary<string, DriverEntityValue> parameters)
		{
			string destination = SOLNOTECAction.getString(parameters, "Dest");
			int index = parsePresetIndex(destination);

			onConsole?.Invoke(string.Format("{0}Camera {1} {2} dest:{3} index:{4} licensed:{5}", CPLLCID.TAG, _device.Name, "presetSaveAction", destination, index, isLicensed()));

			if (!isLicensed())
			{
				return new SceneControllerSceneSaveResult(destination, SceneControllerSaveError.Denied, "Not Licensed");
			}
			if (index == 0)
			{
				return new SceneControllerSceneSaveResult(destination, SceneControllerSaveError.Invalid, string.Format("Destination must be 1 - {0}", _device.presets));
			}

			_device.setPresetSave(index);
			return new SceneControllerSceneSaveResult(string.Format("{0}", index), null, null);
		} // end presetSave

		// ---------------------------------------------------------------------
		// Update
		// ---------------------------------------------------------------------
		public void update()
		{
			onConsole?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " update");
			Update();
		} // end update

		public void Update()
		{
			onConsole?.Invoke(string.Format("{0}Camera {1} update: licensed:{2} available:{3} pan:{4} tilt:{5} zoom:{6} power:{7}", CPLLCID.TAG, _device.Name, _owner.isLicensed, _device.isAvailable, _device.pan.value, _device.tilt.value, _device.zoom.value, _device.power));

			// Without the owner's licence, no property is touched.
			if (!_owner.isLicensed) { return; }

			try
			{
				// Changes are batched. The early return below still ends the batch, because the
				// using block disposes it.
				using (_owner.Entity.PropertyChangeTracker.StartBatchedUpdate(false))
				{
					((SOLNOTECProperty<bool>)_owner.Properties["Licensed"]).Value = _device.isAvailable;
					// An unavailable camera publishes only Licensed = false; every other property
					// keeps its last value.
					if (!_device.isAvailable) { return; }

					// Streams are refreshed only when their signature has changed.
					update_Streams();

					if (_device.hasOrientation)
					{
						set<double>("panPosition", _device.pan.value);
						set<double>("tiltPosition", _device.tilt.value);

						set<double>("panPositionMin", _device.pan.min);
						set<double>("panPositionMax", _device.pan.max);

						set<double>("tiltPositionMax", _device.tilt.max);
						set<double>("tiltPositionMin", _device.tilt.min);
					}

					// Zoom is published in device units.
					if (_device.hasZoomLevel) { set<double>("zoomLevel", _device.zoom.value); }
					// Focus and brightness are published as 0..1. Example: focus 400 on a 0..1000
					// range gives 0.4.
					if (_device.hasFocusLevel) { set<double>("focusLevel", toRelative(_device.focus, _device.focus.value)); }
					if (_device.hasAutoFocus) { set<bool>("autoFocus", _device.autoFocus); }
					if (_device.hasBrightness) { set<double>("brightnessLevel", toRelative(_device.brightness, _device.brightness.value)); }
					if (_device.hasAutoBrightness) { set<bool>("autoBrightness", _device.autoBrightness); }
					if (_device.hasPrivacy) { set<bool>("isPrivacy", _device.isPrivacy); }
					// Publishes the power state mapped by toDevicePowerState.
					if (_device.hasPower) { set<DevicePowerState>("power", toDevicePowerState(_device.power)); }
				}
			} catch (Exception e)
			{
				onException?.Invoke(CPLLCID.TAG + "Camera " + _device.Name + " exception Update", e);
			}
		} // end Update
	} // end CPLLCSDKDeviceCamera
} // end SOLNOTEC.SDK.Device

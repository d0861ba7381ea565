/*
 * Connects a SOLNOTECLockDevice to its owner's property, action and event tables, and keeps them
 * in step with the device. establishProperties creates typed properties keyed by LockStrings
 * names. establishActions registers lock, unlock and settings actions whose handlers write to the
 * device. establishEvents registers doorbell, override and per-user events. Link builds the
 * actions and events, raises the owner's definition-changed event and calls Update, which turns
 * the device flags into lock-state and settings values. Every action handler is gated by
 * isDoorbellEnabled, and a lock or unlock also arms a timer that calls Update and sets a flag so
 * the next tracked change is reported as remote.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.EntityModel.Data;

using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;
using SOLNOTEC.SDK.Definitions;
using Crestron.DeviceDrivers.SDK.EntityModel;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Each instance is bound to one owner and one device for its lifetime. The typed casts on
    /// owner.Properties assume establishProperties created those entries under the same capability
    /// flags.
    /// </summary>
    public class CPLLCSDKDeviceLock : ICPLLCDevice
    {
        /// <summary>
        /// Backing field for onConsole. The getter hides it unless the owner is testing, but
        /// establishActions subscribes this raw field to the actions.
        /// </summary>
        private Action<string> _onConsole;
        /// <summary>
        /// Receives the context message and exception from every catch block here. It is also
        /// subscribed to the lock and unlock actions.
        /// </summary>
        public Action<String, Exception> onException;
        public Action<bool> onStateChanged;
        public Action<bool> onMoving;

        private SOLNOTECLockDevice _device;
        private ICPLLCOwner _owner;
        private CPLLCSDKDeviceSettings _settings;

        /// <summary>
        /// Created by setOverride and disposed either there, when replaced, or in Dispose.
        /// </summary>
        private SOLNOTECTimer _timer;

        /// <summary>
        /// Set by setOverride after a lock or unlock command. It is read and cleared by the next
        /// userEventUpdate, which then reports the "Remotely" event variants.
        /// </summary>
        private Boolean _refreshOverride;
        /// <summary>
        /// Last lock state reported as a lock event. It is null until the first report, so the
        /// first comparison in userEventUpdate never matches and always emits an event.
        /// </summary>
        private Nullable<Boolean> _isOn;

        /// <summary>
        /// Stores the owner and the owner's settings before the device, then marks those settings
        /// as having no UI.
        /// </summary>
        public CPLLCSDKDeviceLock(ICPLLCOwner owner, SOLNOTECLockDevice device)
        {
            this.owner = owner;
            this.settings = owner.Settings;
            this.device = device;

            settings.hasUi = false;
        }

        public Action<string> onConsole
        {
            get
            {
                // Returns the delegate only while the owner is testing. With no owner, the
                // null-coalescing default of true also returns it. Otherwise it returns null, so
                // every onConsole?.Invoke call does nothing.
                return owner?.isTesting ?? true ? _onConsole : null;
            }

            set
            {
                _onConsole = value;
            }
        }

        internal SOLNOTECLockDevice device { get => _device; set => _device = value; }
        internal ICPLLCOwner owner { get => _owner; set => _owner = value; }
        internal CPLLCSDKDeviceSettings settings { get => _settings; set => _settings = value; }
        private SOLNOTECTimer timer { get => _timer; set => _timer = value; }

        /// <summary>
        /// Runs after a lock or unlock command. It arms the override flag and schedules Update
        /// through a timer built with a 250 interval, which matches the logged value.
        /// </summary>
        private void setOverride()
        {
            onConsole?.Invoke($"{LockStrings.functionName}: {device.Name}: Timer Interval: {250}");

            _refreshOverride = true;

            // Disposing the previous timer first means quick repeated commands leave only the
            // newest timer pending.
            timer?.Dispose();

            timer = new SOLNOTECTimer(Update, 250d, false, true);
        }

        private Boolean refreshOverride { get => _refreshOverride; set => _refreshOverride = value; }
        private Nullable<Boolean> isOn { get => _isOn; set => _isOn = value; }

        /// <summary>
        /// Emits a LockEvent when the settled lock state changes, or on every call right after a
        /// command. Update calls it only for settled Locked or Unlocked states.
        /// </summary>
        private void userEventUpdate(Boolean b)
        {
            onConsole?.Invoke($"{LockStrings.functionName}: {device.Name}: isOn: {b}, _isOn: {isOn}, _refreshOverride: {refreshOverride}");

            // The flag is captured and cleared before the tracking check, so a command's override
            // is used up even on devices without tracking.
            var isOverride = refreshOverride;

            refreshOverride = false;

            if (!device.hasTracking)
                return;

            // Removes duplicate events. Example: isOn null, b true, no override → emits Locked;
            // next poll b true → returns; after a lock action the override is true, so b true
            // emits LockedRemotely even though the state did not change.
            if (isOverride == false && isOn == b) return;

            isOn = b;

            // Chooses the event by state and origin: true → Locked or LockedRemotely, false →
            // Unlocked or UnlockedRemotely. All four are in the list that establishProperties
            // advertises.
            var e = isOverride ? LockEventType.LockedRemotely : LockEventType.Locked;

            if (b == false) e = isOverride ? LockEventType.UnlockedRemotely : LockEventType.Unlocked;

            ((SOLNOTECProperty<LockEvent>)owner.Properties[LockStrings.propertyNameLockEvent]).Value = new LockEvent(e, null);
        }

        /// <summary>
        /// Gate for every action handler. It needs the owner to be licensed and the doorbell
        /// property to be true. Update sets that property to device.isAvailable, and
        /// licenseStateChanged sets it to the license state.
        /// </summary>
        private Boolean isDoorbellEnabled()
        {
            return owner.isLicensed && ((SOLNOTECProperty<Boolean>)owner.Properties[LockStrings.propertyNameDoorbell]).Value;
        }

        /// <summary>
        /// Converts a device range to the SDK range type. A step below 1, such as 0, becomes 1, so
        /// the published range always has a positive step.
        /// </summary>
        private static DriverEntityValueRange getDriverEntityValueRange(SOLNOTECRange r)
        {
            return new DriverEntityValueRange((Int64)r.min, (Int64)r.max, (Int64)Math.Max(1, r.step));
        }

        /// <summary>
        /// Clamps a requested value into the range. Example: min 0, max 100 → 150 becomes 100 and
        /// -5 becomes 0.
        /// </summary>
        private static Int64 valueFromRange(Int64 n, SOLNOTECRange r)
        {
            return (Int64)Math.Max(r.min, Math.Min(r.max, n));
        }

        /// <summary>
        /// Copies the device's current settings into the value properties. Each copy is guarded by
        /// the same capability flag under which establishProperties created that property, so the
        /// casts find existing entries.
        /// </summary>
        private void updateRangeIntegers()
        {
            onConsole?.Invoke($"{LockStrings.functionName}: {device.Name}: autoLockEnabled: {device.autoLockEnabled}, autoLockDelay: {device.autoLockDelay.value}, privacyModeEnabled: {device.privacyModeEnabled}, wrongPinCodeLimit: {device.wrongPinCodeLimit.value}, volume: {device.volume.value}");

            if (device.hasAutoLock)
            {
                ((SOLNOTECProperty<Boolean>)owner.Properties[LockStrings.propertyAutoLockEnable]).Value = device.autoLockEnabled;
                ((SOLNOTECProperty<Int64>)owner.Properties[LockStrings.propertyAutoLockDelayValue]).Value = (Int64)device.autoLockDelay.value;
            }

            if (device.hasPrivacyMode)
            {
                ((SOLNOTECProperty<Boolean>)owner.Properties[LockStrings.propertyPrivacyModeEnable]).Value = device.privacyModeEnabled;
            }

            if (device.hasPinCodes)
            {
                ((SOLNOTECProperty<Int64>)owner.Properties[LockStrings.propertyWrongPinCodeDelayValue]).Value = (Int64)device.wrongPinCodeLimit.value;
            }

            if (device.hasVolume)
            {
                ((SOLNOTECProperty<Int64>)owner.Properties[LockStrings.propertyVolumeValue]).Value = (Int64)device.volume.value;
            }
        }

        #region SOLNOTECDevice Virtual Method Implementation

        /// <summary>
        /// Establishes actions and events, then updates the device's state.
        /// </summary>
        public void Link()
        {
            // Links actions and events only. The properties must already exist from
            // establishProperties, because Update casts them.
            onConsole?.Invoke($"{LockStrings.functionName}: {device.Name}: Testing: {settings.isTesting}");

            try
            {
                // Actions and events are registered before the definition-changed event so that
                // the raised definition includes them. Update then fills in state last.
                establishActions();
                establishEvents();

                owner.Entity.RaiseDefinitionChangedEvent();

                Update();
            }
            catch (Exception e) { onException?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: Exception during Configure: ", e); }
        }

        /// <summary>
        /// Implementation of the virtual LicenseStateChanged() method.
        /// </summary>
        public void licenseStateChanged(Boolean state)
        {
            ((SOLNOTECProperty<Boolean>)owner.Properties[LockStrings.propertyNameDoorbell]).Value = state;
        }

        /// <summary>
        /// Implementation of the virtual Dispose() method.
        /// </summary>
        public void Dispose()
        {
            // Dispose only stops the timer. The owner's properties, actions and events stay in
            // place.
            onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: Disposing..");

            // Stops any override refresh that is still pending, so Update is not called after
            // disposal.
            timer?.Dispose();
        }

        /// <summary>
        /// Runs the owner's standard configuration prompts between beginExtension and endExtension.
        /// The supplied apply function goes to endExtension. Any exception goes to onException.
        /// </summary>
        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                onConsole?.Invoke($"{LockStrings.functionName}: {device.Name}: Testing: {owner.isTesting}, device.Model: {device.Model}, device.ID: {device.ID}, owner: {owner}");

                owner.beginExtension(false, false);

                // Adds a configuration step label before the standard prompts.
                owner.Configuration.addStep("Configuring default parameters...");
                owner.standardPromptsExtension();
                
                owner.endExtension(func);
            }
            catch (Exception e) { onException?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: Exception during Configure: ", e); }
        }

        public void RetrieveAttributes()
        {}
        #endregion // SOLNOTECDevice Virtual Method Implementation
        
        /// <summary>
        /// Establishes the device's properties
        /// </summary>
        public void establishProperties()
        {
            // Creates every property that Update, updateRangeIntegers and the handlers later cast.
            // Each property is created only when the device reports the matching capability.
            onConsole?.Invoke($"{LockStrings.functionName}: {device.Name}: owner: {owner}");

            //! - Define Properties

            owner.Properties[LockStrings.propertyNameDoorbell] = new SOLNOTECProperty<Boolean>(owner, LockStrings.propertyNameDoorbell)
            {
                Value = true
            };

            // Created with a value of true. Nothing else in this class reads or writes it.
            owner.Properties[LockStrings.propertyNameOverride] = new SOLNOTECProperty<Boolean>(owner, LockStrings.propertyNameOverride)
            {
                Value = true
            };

            // Nullable lock state with no value until Update or isOnAction writes one.
            owner.Properties[LockStrings.propertyLockState] = new SOLNOTECProperty<LockState?>(owner, LockStrings.propertyLockState);

            
            // Boolean setting properties. updateRangeIntegers fills them, and the matching actions
            // change them.
            if (device.hasAutoLock)
            {
                owner.Properties[LockStrings.propertyAutoLockEnable] = new SOLNOTECProperty<Boolean>(owner, LockStrings.propertyAutoLockEnable);
            }

            if (device.hasPrivacyMode)
            {
                owner.Properties[LockStrings.propertyPrivacyModeEnable] = new SOLNOTECProperty<Boolean>(owner, LockStrings.propertyPrivacyModeEnable);
            }

            
            // Event properties exist only with tracking, which is the same condition that
            // userEventUpdate checks before writing propertyNameLockEvent.
            if (device.hasTracking)
            {
                owner.Properties[LockStrings.propertyNameLockEvent] = new SOLNOTECProperty<LockEvent>(owner, LockStrings.propertyNameLockEvent);

                owner.Properties[LockStrings.propertyLockEventTypes] = new SOLNOTECProperty<ICollection<LockEventType>>(owner, LockStrings.propertyLockEventTypes)
                {
                     Value = new List<LockEventType>() { LockEventType.Locked, LockEventType.LockedRemotely, LockEventType.Unlocked, LockEventType.UnlockedRemotely }
                };
            }

            
            // For each numeric setting, a range property is filled from the device's range. A
            // value property is then built with that range property's name as its third argument.
            if (device.hasAutoLock)
            {
                owner.Properties[LockStrings.propertyAutoLockDelay] = new SOLNOTECProperty<DriverEntityValueRange>(owner, LockStrings.propertyAutoLockDelay);
                ((SOLNOTECProperty<DriverEntityValueRange>)owner.Properties[LockStrings.propertyAutoLockDelay]).Value = getDriverEntityValueRange(device.autoLockDelay);
                owner.Properties[LockStrings.propertyAutoLockDelayValue] = new SOLNOTECProperty<Int64>(owner, LockStrings.propertyAutoLockDelayValue, LockStrings.propertyAutoLockDelay);
            }

            if (device.hasPinCodes)
            {
                // Starts at false. Nothing else in this class changes it.
                owner.Properties[LockStrings.propertyManagePinCodes] = new SOLNOTECProperty<Boolean>(owner, LockStrings.propertyManagePinCodes)
                {
                     Value = false
                };

                // Holds the pin-code range. Its value property is propertyWrongPinCodeDelayValue,
                // which updateRangeIntegers writes from wrongPinCodeLimit.
                owner.Properties[LockStrings.propertyWrongPinCodeLimit] = new SOLNOTECProperty<DriverEntityValueRange>(owner, LockStrings.propertyWrongPinCodeLimit);
                ((SOLNOTECProperty<DriverEntityValueRange>)owner.Properties[LockStrings.propertyWrongPinCodeLimit]).Value = getDriverEntityValueRange(device.wrongPinCodeLimit);
                owner.Properties[LockStrings.propertyWrongPinCodeDelayValue] = new SOLNOTECProperty<Int64>(owner, LockStrings.propertyWrongPinCodeDelayValue, LockStrings.propertyWrongPinCodeLimit);
            }

            if (device.hasVolume)
            {
                owner.Properties[LockStrings.propertyVolume] = new SOLNOTECProperty<DriverEntityValueRange>(owner, LockStrings.propertyVolume);
                ((SOLNOTECProperty<DriverEntityValueRange>)owner.Properties[LockStrings.propertyVolume]).Value = getDriverEntityValueRange(device.volume);
                owner.Properties[LockStrings.propertyVolumeValue] = new SOLNOTECProperty<Int64>(owner, LockStrings.propertyVolumeValue, LockStrings.propertyVolume);
            }
        }


        /// <summary>
        /// Establishes the device's actions
        /// </summary>
        public void establishActions()
        {
            // Registers each action with a LockErrorCode return. If the lock action already
            // exists, the method returns early, so calling Link again does not register handlers
            // twice.
            onConsole?.Invoke($"{LockStrings.functionName}: {device.Name}: owner: {owner}");

            //! - Define Actions

            if (owner.Actions.ContainsKey(LockStrings.actionNameLock))
                return;
            
            // This point is reached only on the first call, because of the ContainsKey guard
            // above.
            owner.Actions[LockStrings.actionNameLock] = new SOLNOTECAction(owner, LockStrings.actionNameLock);

            owner.Actions[LockStrings.actionNameLock].onConsole += _onConsole;
            owner.Actions[LockStrings.actionNameLock].onException += onException;

            // The return type is declared before Create, and onExecuted is attached after it.
            owner.Actions[LockStrings.actionNameLock].AddReturn<LockErrorCode>();

            owner.Actions[LockStrings.actionNameLock].Create();
            owner.Actions[LockStrings.actionNameLock].onExecuted += (name, d) =>
            {
                onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: lock");

                // The return code is set before the gate. A rejected call reports Failure without
                // contacting the device.
                owner.Actions[LockStrings.actionNameLock].returnedValue = isDoorbellEnabled() ? LockErrorCode.Success : LockErrorCode.Failure;

                if (!isDoorbellEnabled()) return;
                
                device.setLock();
                
                // Arms the override so that the resulting state change is reported as
                // LockedRemotely or UnlockedRemotely, and the state is refreshed through the
                // timer.
                setOverride();
            };

            owner.Actions[LockStrings.actionNameUnlock] = new SOLNOTECAction(owner, LockStrings.actionNameUnlock);

            owner.Actions[LockStrings.actionNameUnlock].onConsole += _onConsole;
            owner.Actions[LockStrings.actionNameUnlock].onException += onException;

            owner.Actions[LockStrings.actionNameUnlock].AddReturn<LockErrorCode>();

            owner.Actions[LockStrings.actionNameUnlock].Create();
            owner.Actions[LockStrings.actionNameUnlock].onExecuted += (name, d) =>
            {
                onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: unlock");

                // Same gating and override sequence as the lock handler, but it sends setUnlock.
                owner.Actions[LockStrings.actionNameUnlock].returnedValue = isDoorbellEnabled() ? LockErrorCode.Success : LockErrorCode.Failure;

                if (!isDoorbellEnabled()) return;

                device.setUnlock();
                
                setOverride();
            };

            if (device.hasAutoLock)
            {
                owner.Actions[LockStrings.actionSetAutoLockEnable] = new SOLNOTECAction(owner, LockStrings.actionSetAutoLockEnable);

                owner.Actions[LockStrings.actionSetAutoLockEnable].AddParameter<Boolean>(LockStrings.parameterName);

                owner.Actions[LockStrings.actionSetAutoLockEnable].AddReturn<LockErrorCode>();

                owner.Actions[LockStrings.actionSetAutoLockEnable].Create();
                owner.Actions[LockStrings.actionSetAutoLockEnable].onExecuted += (name, d) =>
                {
                    onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: setAutoLockEnable");

                    // The parameter is read before the gate, but it is used only if the gate
                    // passes.
                    var v = SOLNOTECAction.getBool(d, LockStrings.parameterName);

                    owner.Actions[LockStrings.actionSetAutoLockEnable].returnedValue = isDoorbellEnabled() ? LockErrorCode.Success : LockErrorCode.Failure;

                    if (!isDoorbellEnabled()) return;

                    // Updates the cached flag on the device object first, sends the command, then
                    // updates the properties from the cache so they reflect the new value right
                    // away.
                    device.autoLockEnabled = v;
                    device.setAutoLock(v);
                    updateRangeIntegers();
                };


                owner.Actions[LockStrings.actionSetAutoLockDelayValue] = new SOLNOTECAction(owner, LockStrings.actionSetAutoLockDelayValue);

                // The parameter refers to the auto-lock range property and carries the delay units
                // string.
                owner.Actions[LockStrings.actionSetAutoLockDelayValue].AddParameter<Int64>(LockStrings.valueParameterName, LockStrings.propertyAutoLockDelay, null, null, false, false, LockStrings.autoLockDelayUnits);

                owner.Actions[LockStrings.actionSetAutoLockDelayValue].AddReturn<LockErrorCode>();

                owner.Actions[LockStrings.actionSetAutoLockDelayValue].Create();
                owner.Actions[LockStrings.actionSetAutoLockDelayValue].onExecuted += (name, d) =>
                {
                    onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: setAutoDelay");

                    // The requested delay is clamped into the device's range before use. Example:
                    // range 0–60 and request 90 → 60.
                    var v = valueFromRange(SOLNOTECAction.getLong(d, LockStrings.valueParameterName), device.autoLockDelay);

                    owner.Actions[LockStrings.actionSetAutoLockDelayValue].returnedValue = isDoorbellEnabled() ? LockErrorCode.Success : LockErrorCode.Failure;

                    if (!isDoorbellEnabled()) return;

                    // Cached value, device command and property update happen in the same order as
                    // the other settings handlers.
                    device.autoLockDelay.value = v;
                    device.setAutoLockDelay(v);
                    updateRangeIntegers();
                };
            }

            if (device.hasPrivacyMode)
            {
                owner.Actions[LockStrings.actionSetPrivacyModeEnable] = new SOLNOTECAction(owner, LockStrings.actionSetPrivacyModeEnable);

                owner.Actions[LockStrings.actionSetPrivacyModeEnable].AddParameter<Boolean>(LockStrings.parameterName);

                owner.Actions[LockStrings.actionSetPrivacyModeEnable].AddReturn<LockErrorCode>();

                owner.Actions[LockStrings.actionSetPrivacyModeEnable].Create();
                owner.Actions[LockStrings.actionSetPrivacyModeEnable].onExecuted += (name, d) =>
                {
                    onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: setPrivacyModeEnable");

                    var v = SOLNOTECAction.getBool(d, LockStrings.parameterName);

                    owner.Actions[LockStrings.actionSetPrivacyModeEnable].returnedValue = isDoorbellEnabled() ? LockErrorCode.Success : LockErrorCode.Failure;

                    if (!isDoorbellEnabled()) return;

                    // Cache, device command and property update follow the same order as the
                    // auto-lock enable handler.
                    device.privacyModeEnabled = v;
                    device.setPrivacyMode(v);
                    updateRangeIntegers();
                };
            }

            if (device.hasPinCodes)
            {
                owner.Actions[LockStrings.actionSetWrongPinCodeLimitValue] = new SOLNOTECAction(owner, LockStrings.actionSetWrongPinCodeLimitValue);

                // The pin-count parameter refers to the wrong-pin range property.
                owner.Actions[LockStrings.actionSetWrongPinCodeLimitValue].AddParameter<Int64>(LockStrings.pinCountParameterName, LockStrings.propertyWrongPinCodeLimit);

                owner.Actions[LockStrings.actionSetWrongPinCodeLimitValue].AddReturn<LockErrorCode>();

                owner.Actions[LockStrings.actionSetWrongPinCodeLimitValue].Create();
                owner.Actions[LockStrings.actionSetWrongPinCodeLimitValue].onExecuted += (name, d) =>
                {
                    onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: setPinCodeLockout");

                    // Clamped into wrongPinCodeLimit's range, like the other numeric settings.
                    var v = valueFromRange(SOLNOTECAction.getLong(d, LockStrings.pinCountParameterName), device.wrongPinCodeLimit);

                    owner.Actions[LockStrings.actionSetWrongPinCodeLimitValue].returnedValue = isDoorbellEnabled() ? LockErrorCode.Success : LockErrorCode.Failure;

                    if (!isDoorbellEnabled()) return;

                    device.wrongPinCodeLimit.value = v;
                    device.setWrongPinCodeLimit(v);
                    updateRangeIntegers();
                };
            }
            
            if (device.hasVolume)
            {
                owner.Actions[LockStrings.actionSetVolumeValue] = new SOLNOTECAction(owner, LockStrings.actionSetVolumeValue);

                owner.Actions[LockStrings.actionSetVolumeValue].AddParameter<Int64>(LockStrings.volumeParameterName, LockStrings.propertyVolume);

                owner.Actions[LockStrings.actionSetVolumeValue].AddReturn<LockErrorCode>();

                owner.Actions[LockStrings.actionSetVolumeValue].Create();
                owner.Actions[LockStrings.actionSetVolumeValue].onExecuted += (name, d) =>
                {
                    onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: setVolume");

                    // Clamped into the device's volume range. Example: range 0–10 and request 15 →
                    // 10.
                    var v = valueFromRange(SOLNOTECAction.getLong(d, LockStrings.volumeParameterName), device.volume);

                    owner.Actions[LockStrings.actionSetVolumeValue].returnedValue = isDoorbellEnabled() ? LockErrorCode.Success : LockErrorCode.Failure;

                    if (!isDoorbellEnabled()) return;

                    device.volume.value = v;
                    device.setVolume(v);
                    updateRangeIntegers();
                };
            }
        }

        private void isOnAction(Boolean b)
        {
            onConsole?.Invoke($"{LockStrings.functionName}: {device.Name}: device.isOn: {device.isOn}, device.isMoving: {device.isMoving}, data: {b}, owner.isLicensed: {owner.isLicensed}");

            device.isOn = b;

            ((SOLNOTECProperty<LockState?>)owner.Properties[LockStrings.propertyLockState]).Value = device.isOn ? LockState.Locked : LockState.Unlocked;

            onConsole?.Invoke($"Set device onOff callback in setOn() to {device.isOn}, {((SOLNOTECProperty<LockState?>)(owner.Properties[LockStrings.propertyLockState])).Value}");
        }


        /// <summary>
        /// Establishes the device's events
        /// </summary>
        public void establishEvents()
        {
            // Each event is removed before it is re-added, so repeated calls replace events rather
            // than add more. All events are repeatable.
            onConsole?.Invoke($"{LockStrings.functionName}: {device.Name}: owner: {owner}, Device Users: {device.users.Count}");

            //! - Define Events

            if (device.hasDoorbell)
            {
                // Only devices with a doorbell get this event, and its display name is "Request to
                // Exit".
                SOLNOTECEvent.Remove(owner, LockStrings.eventNameDoorbell);

                owner.Events[LockStrings.eventNameDoorbell] = new SOLNOTECEvent(owner, LockStrings.eventNameDoorbell, "Request to Exit", repeatable: true);
            }

            if (device.hasOverride)
            {
                SOLNOTECEvent.Remove(owner, LockStrings.eventNameOverride);

                // Uses overrideEventName from LockStrings as the display name.
                owner.Events[LockStrings.eventNameOverride] = new SOLNOTECEvent(owner, LockStrings.eventNameOverride, LockStrings.overrideEventName, repeatable: true);
            }

            foreach (var c in device.users)
            {
                SOLNOTECEvent.Remove(owner, c.id);

                // One event per user, keyed by the user's id and shown with the user's name. If
                // two users share an id, the later one replaces the earlier.
                owner.Events[c.id] = new SOLNOTECEvent(owner, c.id, c.name, repeatable: true);
            }
        }

        /// <summary>
        /// Starts polling the device
        /// </summary>
        public void handleInitialization()
        {
            try
            {
                onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: Starting up..");

                // Polling is left to the owner. Any exception is reported instead of thrown.
                owner.startPolling();
            }
            catch (Exception e) { onException?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: Starting up..", e); }
        }

        /// <summary>
        /// Logs the device's current state
        /// </summary>
        public void update()
        {
            try
            {
                // Logs only. It does not touch properties, unlike Update.
                onConsole?.Invoke($"{LockStrings.functionName}: {device.Name}: device.isOn: {device.isOn}");
            }
            catch (Exception e) { onException?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: Exception during Update", e); }
        }

        /// <summary>
        /// Refresh Device's State
        /// </summary>
        public void Update()
        {
            // Refreshes state from the device flags. It is called from Link, from the override
            // timer and, judging by its name, possibly by the owner's polling.
            onConsole?.Invoke($"{LockStrings.functionName}: {device.Name}: Updating {device.Name}: owner.isLicensed: {owner.isLicensed}, device.isOn: {device.isOn}, device.isMoving: {device.isMoving}, device.isAvailable: {device.isAvailable}, device.isJammed: {device.isJammed}");

            // When the owner is unlicensed, nothing is written, so all properties keep their last
            // values.
            if (!owner.isLicensed) return;

            try
            {
                ((SOLNOTECProperty<Boolean>)(owner.Properties[LockStrings.propertyNameDoorbell])).Value = device.isAvailable;

                // An unavailable device has just set the doorbell property to false, which makes
                // every action return Failure until the device is available again.
                if (!device.isAvailable) return;

                updateRangeIntegers();

                // Precedence is jammed, then moving, then settled. Example: jammed and moving →
                // Jammed. While moving, isOn gives the direction: true → Locking, false →
                // Unlocking.
                if (device.isJammed) ((SOLNOTECProperty<LockState?>)owner.Properties[LockStrings.propertyLockState]).Value = LockState.Jammed;
                else if (device.isMoving)
                {
                    if (device.isOn)
                        ((SOLNOTECProperty<LockState?>)owner.Properties[LockStrings.propertyLockState]).Value = LockState.Locking;
                    else
                        ((SOLNOTECProperty<LockState?>)owner.Properties[LockStrings.propertyLockState]).Value = LockState.Unlocking;
                }
                else if (device.isOn)
                {
                    ((SOLNOTECProperty<LockState?>)owner.Properties[LockStrings.propertyLockState]).Value = LockState.Locked;
                    // Only settled states reach userEventUpdate, so a jam or movement does not use
                    // up a pending override.
                    userEventUpdate(true);
                }
                else
                {
                    ((SOLNOTECProperty<LockState?>)owner.Properties[LockStrings.propertyLockState]).Value = LockState.Unlocked;
                    // The unlocked counterpart of the call above. It may emit Unlocked or
                    // UnlockedRemotely.
                    userEventUpdate(false);
                }
            }
            catch (Exception e) { onException?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: Exception during UpdateRequests", e); }
        }
    }
}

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
    public class CPLLCSDKDeviceLock : ICPLLCDevice
    {
        private Action<string> _onConsole;
        public Action<String, Exception> onException;
        public Action<bool> onStateChanged;
        public Action<bool> onMoving;

        private SOLNOTECLockDevice _device;
        private ICPLLCOwner _owner;
        private CPLLCSDKDeviceSettings _settings;

        private SOLNOTECTimer _timer;

        private Boolean _refreshOverride;
        private Nullable<Boolean> _isOn;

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

        private void setOverride()
        {
            onConsole?.Invoke($"{LX.functionName}: {device.Name}: Timer Interval: {250}");

            _refreshOverride = true;

            timer?.Dispose();

            timer = new SOLNOTECTimer(Update, 250d, false, true);
        }

        private Boolean refreshOverride { get => _refreshOverride; set => _refreshOverride = value; }
        private Nullable<Boolean> isOn { get => _isOn; set => _isOn = value; }

        private void userEventUpdate(Boolean b)
        {
            onConsole?.Invoke($"{LX.functionName}: {device.Name}: isOn: {b}, _isOn: {isOn}, _refreshOverride: {refreshOverride}");

            var isOverride = refreshOverride;

            refreshOverride = false;

            if (!device.hasTracking)
                return;

            if (isOverride == false && isOn == b) return;

            isOn = b;

            var e = isOverride ? LockEventType.LockedRemotely : LockEventType.Locked;

            if (b == false) e = isOverride ? LockEventType.UnlockedRemotely : LockEventType.Unlocked;

            ((SOLNOTECProperty<LockEvent>)owner.Properties[LX.propertyNameLockEvent]).Value = new LockEvent(e, null);
        }

        private Boolean isDoorbellEnabled()
        {
            return owner.isLicensed && ((SOLNOTECProperty<Boolean>)owner.Properties[LX.propertyNameDoorbell]).Value;
        }

        private static DriverEntityValueRange getDriverEntityValueRange(SOLNOTECRange r)
        {
            return new DriverEntityValueRange((Int64)r.min, (Int64)r.max, (Int64)Math.Max(1, r.step));
        }

        private static Int64 valueFromRange(Int64 n, SOLNOTECRange r)
        {
            return (Int64)Math.Max(r.min, Math.Min(r.max, n));
        }

        private void updateRangeIntegers()
        {
            onConsole?.Invoke($"{LX.functionName}: {device.Name}: autoLockEnabled: {device.autoLockEnabled}, autoLockDelay: {device.autoLockDelay.value}, privacyModeEnabled: {device.privacyModeEnabled}, wrongPinCodeLimit: {device.wrongPinCodeLimit.value}, volume: {device.volume.value}");

            if (device.hasAutoLock)
            {
                ((SOLNOTECProperty<Boolean>)owner.Properties[LX.propertyAutoLockEnable]).Value = device.autoLockEnabled;
                ((SOLNOTECProperty<Int64>)owner.Properties[LX.propertyAutoLockDelayValue]).Value = (Int64)device.autoLockDelay.value;
            }

            if (device.hasPrivacyMode)
            {
                ((SOLNOTECProperty<Boolean>)owner.Properties[LX.propertyPrivacyModeEnable]).Value = device.privacyModeEnabled;
            }

            if (device.hasPinCodes)
            {
                ((SOLNOTECProperty<Int64>)owner.Properties[LX.propertyWrongPinCodeDelayValue]).Value = (Int64)device.wrongPinCodeLimit.value;
            }

            if (device.hasVolume)
            {
                ((SOLNOTECProperty<Int64>)owner.Properties[LX.propertyVolumeValue]).Value = (Int64)device.volume.value;
            }
        }

        #region SOLNOTECDevice Virtual Method Implementation

        /// <summary>
        /// Establishes actions and events, then updates the device's state.
        /// </summary>
        public void Link()
        {
            onConsole?.Invoke($"{LX.functionName}: {device.Name}: Testing: {settings.isTesting}");

            try
            {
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
            ((SOLNOTECProperty<Boolean>)owner.Properties[LX.propertyNameDoorbell]).Value = state;
        }

        /// <summary>
        /// Implementation of the virtual Dispose() method.
        /// </summary>
        public void Dispose()
        {
            onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: Disposing..");

            timer?.Dispose();
        }

        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                onConsole?.Invoke($"{LX.functionName}: {device.Name}: Testing: {owner.isTesting}, device.Model: {device.Model}, device.ID: {device.ID}, owner: {owner}");

                owner.beginExtension(false, false);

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
            onConsole?.Invoke($"{LX.functionName}: {device.Name}: owner: {owner}");

            //! - Define Properties

            owner.Properties[LX.propertyNameDoorbell] = new SOLNOTECProperty<Boolean>(owner, LX.propertyNameDoorbell)
            {
                Value = true
            };

            owner.Properties[LX.propertyNameOverride] = new SOLNOTECProperty<Boolean>(owner, LX.propertyNameOverride)
            {
                Value = true
            };

            owner.Properties[LX.propertyLockState] = new SOLNOTECProperty<LockState?>(owner, LX.propertyLockState);

            
            if (device.hasAutoLock)
            {
                owner.Properties[LX.propertyAutoLockEnable] = new SOLNOTECProperty<Boolean>(owner, LX.propertyAutoLockEnable);
            }

            if (device.hasPrivacyMode)
            {
                owner.Properties[LX.propertyPrivacyModeEnable] = new SOLNOTECProperty<Boolean>(owner, LX.propertyPrivacyModeEnable);
            }

            
            if (device.hasTracking)
            {
                owner.Properties[LX.propertyNameLockEvent] = new SOLNOTECProperty<LockEvent>(owner, LX.propertyNameLockEvent);

                owner.Properties[LX.propertyLockEventTypes] = new SOLNOTECProperty<ICollection<LockEventType>>(owner, LX.propertyLockEventTypes)
                {
                     Value = new List<LockEventType>() { LockEventType.Locked, LockEventType.LockedRemotely, LockEventType.Unlocked, LockEventType.UnlockedRemotely }
                };
            }

            
            if (device.hasAutoLock)
            {
                owner.Properties[LX.propertyAutoLockDelay] = new SOLNOTECProperty<DriverEntityValueRange>(owner, LX.propertyAutoLockDelay);
                ((SOLNOTECProperty<DriverEntityValueRange>)owner.Properties[LX.propertyAutoLockDelay]).Value = getDriverEntityValueRange(device.autoLockDelay);
                owner.Properties[LX.propertyAutoLockDelayValue] = new SOLNOTECProperty<Int64>(owner, LX.propertyAutoLockDelayValue, LX.propertyAutoLockDelay);
            }

            if (device.hasPinCodes)
            {
                owner.Properties[LX.propertyManagePinCodes] = new SOLNOTECProperty<Boolean>(owner, LX.propertyManagePinCodes)
                {
                     Value = false
                };

                owner.Properties[LX.propertyWrongPinCodeLimit] = new SOLNOTECProperty<DriverEntityValueRange>(owner, LX.propertyWrongPinCodeLimit);
                ((SOLNOTECProperty<DriverEntityValueRange>)owner.Properties[LX.propertyWrongPinCodeLimit]).Value = getDriverEntityValueRange(device.wrongPinCodeLimit);
                owner.Properties[LX.propertyWrongPinCodeDelayValue] = new SOLNOTECProperty<Int64>(owner, LX.propertyWrongPinCodeDelayValue, LX.propertyWrongPinCodeLimit);
            }

            if (device.hasVolume)
            {
                owner.Properties[LX.propertyVolume] = new SOLNOTECProperty<DriverEntityValueRange>(owner, LX.propertyVolume);
                ((SOLNOTECProperty<DriverEntityValueRange>)owner.Properties[LX.propertyVolume]).Value = getDriverEntityValueRange(device.volume);
                owner.Properties[LX.propertyVolumeValue] = new SOLNOTECProperty<Int64>(owner, LX.propertyVolumeValue, LX.propertyVolume);
            }
        }


        /// <summary>
        /// Establishes the device's actions
        /// </summary>
        public void establishActions()
        {
            onConsole?.Invoke($"{LX.functionName}: {device.Name}: owner: {owner}");

            //! - Define Actions

            if (owner.Actions.ContainsKey(LX.actionNameLock))
                return;
            
            owner.Actions[LX.actionNameLock] = new SOLNOTECAction(owner, LX.actionNameLock);

            owner.Actions[LX.actionNameLock].onConsole += _onConsole;
            owner.Actions[LX.actionNameLock].onException += onException;

            owner.Actions[LX.actionNameLock].AddReturn<LockErrorCode>();

            owner.Actions[LX.actionNameLock].Create();
            owner.Actions[LX.actionNameLock].onExecuted += (name, d) =>
            {
                onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: lock");

                owner.Actions[LX.actionNameLock].returnedValue = isDoorbellEnabled() ? LockErrorCode.Success : LockErrorCode.Failure;

                if (!isDoorbellEnabled()) return;
                
                device.setLock();
                
                setOverride();
            };

            owner.Actions[LX.actionNameUnlock] = new SOLNOTECAction(owner, LX.actionNameUnlock);

            owner.Actions[LX.actionNameUnlock].onConsole += _onConsole;
            owner.Actions[LX.actionNameUnlock].onException += onException;

            owner.Actions[LX.actionNameUnlock].AddReturn<LockErrorCode>();

            owner.Actions[LX.actionNameUnlock].Create();
            owner.Actions[LX.actionNameUnlock].onExecuted += (name, d) =>
            {
                onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: unlock");

                owner.Actions[LX.actionNameUnlock].returnedValue = isDoorbellEnabled() ? LockErrorCode.Success : LockErrorCode.Failure;

                if (!isDoorbellEnabled()) return;

                device.setUnlock();
                
                setOverride();
            };

            if (device.hasAutoLock)
            {
                owner.Actions[LX.actionSetAutoLockEnable] = new SOLNOTECAction(owner, LX.actionSetAutoLockEnable);

                owner.Actions[LX.actionSetAutoLockEnable].AddParameter<Boolean>(LX.parameterName);

                owner.Actions[LX.actionSetAutoLockEnable].AddReturn<LockErrorCode>();

                owner.Actions[LX.actionSetAutoLockEnable].Create();
                owner.Actions[LX.actionSetAutoLockEnable].onExecuted += (name, d) =>
                {
                    onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: setAutoLockEnable");

                    var v = SOLNOTECAction.getBool(d, LX.parameterName);

                    owner.Actions[LX.actionSetAutoLockEnable].returnedValue = isDoorbellEnabled() ? LockErrorCode.Success : LockErrorCode.Failure;

                    if (!isDoorbellEnabled()) return;

                    device.autoLockEnabled = v;
                    device.setAutoLock(v);
                    updateRangeIntegers();
                };


                owner.Actions[LX.actionSetAutoLockDelayValue] = new SOLNOTECAction(owner, LX.actionSetAutoLockDelayValue);

                owner.Actions[LX.actionSetAutoLockDelayValue].AddParameter<Int64>(LX.valueParameterName, LX.propertyAutoLockDelay, null, null, false, false, LX.autoLockDelayUnits);

                owner.Actions[LX.actionSetAutoLockDelayValue].AddReturn<LockErrorCode>();

                owner.Actions[LX.actionSetAutoLockDelayValue].Create();
                owner.Actions[LX.actionSetAutoLockDelayValue].onExecuted += (name, d) =>
                {
                    onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: setAutoDelay");

                    var v = valueFromRange(SOLNOTECAction.getLong(d, LX.valueParameterName), device.autoLockDelay);

                    owner.Actions[LX.actionSetAutoLockDelayValue].returnedValue = isDoorbellEnabled() ? LockErrorCode.Success : LockErrorCode.Failure;

                    if (!isDoorbellEnabled()) return;

                    device.autoLockDelay.value = v;
                    device.setAutoLockDelay(v);
                    updateRangeIntegers();
                };
            }

            if (device.hasPrivacyMode)
            {
                owner.Actions[LX.actionSetPrivacyModeEnable] = new SOLNOTECAction(owner, LX.actionSetPrivacyModeEnable);

                owner.Actions[LX.actionSetPrivacyModeEnable].AddParameter<Boolean>(LX.parameterName);

                owner.Actions[LX.actionSetPrivacyModeEnable].AddReturn<LockErrorCode>();

                owner.Actions[LX.actionSetPrivacyModeEnable].Create();
                owner.Actions[LX.actionSetPrivacyModeEnable].onExecuted += (name, d) =>
                {
                    onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: setPrivacyModeEnable");

                    var v = SOLNOTECAction.getBool(d, LX.parameterName);

                    owner.Actions[LX.actionSetPrivacyModeEnable].returnedValue = isDoorbellEnabled() ? LockErrorCode.Success : LockErrorCode.Failure;

                    if (!isDoorbellEnabled()) return;

                    device.privacyModeEnabled = v;
                    device.setPrivacyMode(v);
                    updateRangeIntegers();
                };
            }

            if (device.hasPinCodes)
            {
                owner.Actions[LX.actionSetWrongPinCodeLimitValue] = new SOLNOTECAction(owner, LX.actionSetWrongPinCodeLimitValue);

                owner.Actions[LX.actionSetWrongPinCodeLimitValue].AddParameter<Int64>(LX.pinCountParameterName, LX.propertyWrongPinCodeLimit);

                owner.Actions[LX.actionSetWrongPinCodeLimitValue].AddReturn<LockErrorCode>();

                owner.Actions[LX.actionSetWrongPinCodeLimitValue].Create();
                owner.Actions[LX.actionSetWrongPinCodeLimitValue].onExecuted += (name, d) =>
                {
                    onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: setPinCodeLockout");

                    var v = valueFromRange(SOLNOTECAction.getLong(d, LX.pinCountParameterName), device.wrongPinCodeLimit);

                    owner.Actions[LX.actionSetWrongPinCodeLimitValue].returnedValue = isDoorbellEnabled() ? LockErrorCode.Success : LockErrorCode.Failure;

                    if (!isDoorbellEnabled()) return;

                    device.wrongPinCodeLimit.value = v;
                    device.setWrongPinCodeLimit(v);
                    updateRangeIntegers();
                };
            }
            
            if (device.hasVolume)
            {
                owner.Actions[LX.actionSetVolumeValue] = new SOLNOTECAction(owner, LX.actionSetVolumeValue);

                owner.Actions[LX.actionSetVolumeValue].AddParameter<Int64>(LX.volumeParameterName, LX.propertyVolume);

                owner.Actions[LX.actionSetVolumeValue].AddReturn<LockErrorCode>();

                owner.Actions[LX.actionSetVolumeValue].Create();
                owner.Actions[LX.actionSetVolumeValue].onExecuted += (name, d) =>
                {
                    onConsole?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: setVolume");

                    var v = valueFromRange(SOLNOTECAction.getLong(d, LX.volumeParameterName), device.volume);

                    owner.Actions[LX.actionSetVolumeValue].returnedValue = isDoorbellEnabled() ? LockErrorCode.Success : LockErrorCode.Failure;

                    if (!isDoorbellEnabled()) return;

                    device.volume.value = v;
                    device.setVolume(v);
                    updateRangeIntegers();
                };
            }
        }

        private void isOnAction(Boolean b)
        {
            onConsole?.Invoke($"{LX.functionName}: {device.Name}: device.isOn: {device.isOn}, device.isMoving: {device.isMoving}, data: {b}, owner.isLicensed: {owner.isLicensed}");

            device.isOn = b;

            ((SOLNOTECProperty<LockState?>)owner.Properties[LX.propertyLockState]).Value = device.isOn ? LockState.Locked : LockState.Unlocked;

            onConsole?.Invoke($"Set device onOff callback in setOn() to {device.isOn}, {((SOLNOTECProperty<LockState?>)(owner.Properties[LX.propertyLockState])).Value}");
        }


        /// <summary>
        /// Establishes the device's events
        /// </summary>
        public void establishEvents()
        {
            onConsole?.Invoke($"{LX.functionName}: {device.Name}: owner: {owner}, Device Users: {device.users.Count}");

            //! - Define Events

            if (device.hasDoorbell)
            {
                SOLNOTECEvent.Remove(owner, LX.eventNameDoorbell);

                owner.Events[LX.eventNameDoorbell] = new SOLNOTECEvent(owner, LX.eventNameDoorbell, "Request to Exit", repeatable: true);
            }

            if (device.hasOverride)
            {
                SOLNOTECEvent.Remove(owner, LX.eventNameOverride);

                owner.Events[LX.eventNameOverride] = new SOLNOTECEvent(owner, LX.eventNameOverride, LX.overrideEventName, repeatable: true);
            }

            foreach (var c in device.users)
            {
                SOLNOTECEvent.Remove(owner, c.id);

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
                onConsole?.Invoke($"{LX.functionName}: {device.Name}: device.isOn: {device.isOn}");
            }
            catch (Exception e) { onException?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: Exception during Update", e); }
        }

        /// <summary>
        /// Refresh Device's State
        /// </summary>
        public void Update()
        {
            onConsole?.Invoke($"{LX.functionName}: {device.Name}: Updating {device.Name}: owner.isLicensed: {owner.isLicensed}, device.isOn: {device.isOn}, device.isMoving: {device.isMoving}, device.isAvailable: {device.isAvailable}, device.isJammed: {device.isJammed}");

            if (!owner.isLicensed) return;

            try
            {
                ((SOLNOTECProperty<Boolean>)(owner.Properties[LX.propertyNameDoorbell])).Value = device.isAvailable;

                if (!device.isAvailable) return;

                updateRangeIntegers();

                if (device.isJammed) ((SOLNOTECProperty<LockState?>)owner.Properties[LX.propertyLockState]).Value = LockState.Jammed;
                else if (device.isMoving)
                {
                    if (device.isOn)
                        ((SOLNOTECProperty<LockState?>)owner.Properties[LX.propertyLockState]).Value = LockState.Locking;
                    else
                        ((SOLNOTECProperty<LockState?>)owner.Properties[LX.propertyLockState]).Value = LockState.Unlocking;
                }
                else if (device.isOn)
                {
                    ((SOLNOTECProperty<LockState?>)owner.Properties[LX.propertyLockState]).Value = LockState.Locked;
                    userEventUpdate(true);
                }
                else
                {
                    ((SOLNOTECProperty<LockState?>)owner.Properties[LX.propertyLockState]).Value = LockState.Unlocked;
                    userEventUpdate(false);
                }
            }
            catch (Exception e) { onException?.Invoke($"CPLLCSDKDeviceLock: {device.Name}: Exception during UpdateRequests", e); }
        }
    }
}

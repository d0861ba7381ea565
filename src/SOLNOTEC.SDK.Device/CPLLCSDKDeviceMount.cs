/*
 * Drives a positioner through a jog pad, stop and home buttons, elevation and azimuth sliders and
 * up to ten preset recall and save buttons, and writes its page. The constructor builds only the
 * controls the device reports, and Link wires their callbacks to device commands, then writes the
 * page and values once. The host calls establishAttributes, RetrieveAttributes,
 * establishProperties, establishActions and establishEvents so each existing control registers
 * itself. update and updateUI push values unless an error, initialization or a missing license
 * blocks them, and the enable/disable state chooses between the full page and an empty one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Device
{
    public partial class CPLLCSDKDeviceMount : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
    {
        /// <summary>
        /// Hands out the console handler only while the owner is testing or there is no owner;
        /// otherwise callers get null and their ?.Invoke calls do nothing. Link passes the stored
        /// onConsoleFunction to the controls directly.
        /// </summary>
        public Action<string> onConsole { get { return (hOwner?.isTesting ?? true) ? onConsoleFunction : null; } set { onConsoleFunction = value; } }
        private Action<string> onConsoleFunction;
        /// <summary>
        /// Set in the constructor to the owner's handler. Link adds the value held at that moment
        /// to each control's onException, so replacing this field afterwards does not change what
        /// the controls call.
        /// </summary>
        public Action<string, Exception> onException;
        /// <summary>
        /// Optional hook that establishAttributes runs after the screen, PIN and enable/disable
        /// items and before endExtension, so a caller can add its own configuration items.
        /// </summary>
        public Action addAttributes;
        private SOLNOTECMountDevice mDevice;
        private ICPLLCOwner mOwner;
        private CPLLCSDKDeviceSettings mSettings;
        private CPLLCSDKExtensionUIScreen mScreen;
        private CPLLCSDKExtensionUIEnableDisable mExtensionUIEnableDisable;
        private CPLLCSDKExtensionUIPinCode mPinCode;
        private CPLLCSDKExtensionUIDNAV mDNAV;
        private CPLLCSDKExtensionUIButton mMoveStop;
        private CPLLCSDKExtensionUIButton mMoveHome;
        private CPLLCSDKExtensionUISlider<long> mSliderElevation;
        private CPLLCSDKExtensionUISlider<long> mSliderAzimuth;
        /// <summary>
        /// Recall buttons, one per preset, in preset order; index 0 recalls preset 1.
        /// </summary>
        private List<CPLLCSDKExtensionUIButton> mButtonPresetMove = new List<CPLLCSDKExtensionUIButton>();
        /// <summary>
        /// Save buttons, filled in step with the recall list only when the device can save presets,
        /// so the list is either empty or the same length as the recall list.
        /// </summary>
        private List<CPLLCSDKExtensionUIButton> mButtonPresetSave = new List<CPLLCSDKExtensionUIButton>();
        /// <summary>
        /// Builds only the controls the device reports. Control ids are enable/disable 0, screen
        /// 10, PIN 20, jog pad 30, stop 40, home 41, elevation 50, azimuth 60, recall from 100 and
        /// save from 120. An exception is reported through onException, and controls not yet built
        /// stay null.
        /// </summary>
        public CPLLCSDKDeviceMount(ICPLLCOwner owner, SOLNOTECMountDevice device)
        { try { 
                //
                // Set data
                //
                onException = owner.Base.onException; // reported through the owner until the caller sets its handler
                hDevice = device;
                hOwner = owner;
                // Settings are shared with the owner, so changes to hasPin made here are seen by
                // the owner's other users.
                hSettings = owner.Settings;
                //
                if (hSettings.hasEnableDisable) { mExtensionUIEnableDisable = new CPLLCSDKExtensionUIEnableDisable(hOwner, CPLLCSDKDriverResources.filenameiTouchEnableDisable, 0); }
                // The screen and PIN controls are created for every device; the rest depend on the
                // device's capabilities or on settings.
                mScreen = new CPLLCSDKExtensionUIScreen(hOwner, hDevice, hSettings, 10);
                mPinCode = new CPLLCSDKExtensionUIPinCode(hOwner, hDevice, hSettings, 20);
                //
                if (hDevice.hasJog) { mDNAV = new CPLLCSDKExtensionUIDNAV(hOwner, CPLLCSDKDriverResources.filenameiTouchDNAV, 30); mDNAV.hasEvent = true; }
                if (hDevice.hasStop) { mMoveStop = establishButton(40, CPLLCSDKDriverResources.txtLabelStop, CPLLCSDKDriverResources.filenameuxStop); }
                if (hDevice.hasHome) { mMoveHome = establishButton(41, CPLLCSDKDriverResources.txtLabelHome, CPLLCSDKDriverResources.filenameuxHome); }
                // Both sliders exist together, and only with position support; each takes the
                // device's range for its axis.
                if (hDevice.hasPosition) { mSliderElevation = establishSlider(50, CPLLCSDKDriverResources.txtLabelElevation, hDevice.elevation); mSliderAzimuth = establishSlider(60, CPLLCSDKDriverResources.txtLabelAzimut, hDevice.azimuth); }
                // The preset count is clamped to 0..10. A device reporting 12 presets gets 10
                // recall buttons with ids 100..109 (and saves 120..129); a negative count gets
                // none. Labels use the 1-based preset number i.
                for (int r = Math.Min(Math.Max(hDevice.presets, 0), 10), i = 1; i <= r; i++) { 
                    mButtonPresetMove.Add(establishButton(100 + i - 1, string.Format(CPLLCSDKDriverResources.txtLabelPreset, i), string.Empty));
                    if (hDevice.hasPresetSave) { mButtonPresetSave.Add(establishButton(120 + i - 1, string.Format(CPLLCSDKDriverResources.txtLabelPresetSave, i), string.Empty)); }
                }
            }
            catch (Exception e) { if(onException != null) { onException(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice?.Name + CPLLCSDKDriverResources.txtLabelErrorEstablishingBase, e); } }
        }
        /// <summary>
        /// The h properties wrap the m fields; the rest of the class goes through them.
        /// </summary>
        internal SOLNOTECMountDevice hDevice { get { return mDevice; } set { mDevice = value; } }
        internal ICPLLCOwner hOwner { get { return mOwner; } set { mOwner = value; } }
        internal CPLLCSDKDeviceSettings hSettings { get { return mSettings; } set { mSettings = value; } }
        private CPLLCSDKExtensionUIScreen hScreen { get { return mScreen; } set { mScreen = value; } }
        private CPLLCSDKExtensionUIEnableDisable hExtensionUIEnableDisable { get { return mExtensionUIEnableDisable; } set { mExtensionUIEnableDisable = value; } }
        private CPLLCSDKExtensionUIPinCode hPinCode { get { return mPinCode; } set { mPinCode = value; } }
        private CPLLCSDKExtensionUIDNAV hDNAV { get { return mDNAV; } set { mDNAV = value; } }
        private CPLLCSDKExtensionUIButton hMoveStop { get { return mMoveStop; } set { mMoveStop = value; } }
        private CPLLCSDKExtensionUIButton hMoveHome { get { return mMoveHome; } set { mMoveHome = value; } }
        private CPLLCSDKExtensionUISlider<long> hSliderElevation { get { return mSliderElevation; } set { mSliderElevation = value; } }
        private CPLLCSDKExtensionUISlider<long> hSliderAzimuth { get { return mSliderAzimuth; } set { mSliderAzimuth = value; } }
        private List<CPLLCSDKExtensionUIButton> hButtonPresetMove { get { return mButtonPresetMove; } set { mButtonPresetMove = value; } }
        private List<CPLLCSDKExtensionUIButton> hButtonPresetSave { get { return mButtonPresetSave; } set { mButtonPresetSave = value; } }
        /// <summary>
        /// Builds an action button with no configuration items of its own. The label serves as both
        /// text and UI text, and presets pass an empty icon.
        /// </summary>
        private CPLLCSDKExtensionUIButton establishButton(int button, string label, string icon) { return new CPLLCSDKExtensionUIButton(hOwner, null, button, new CPLLCSDKUIXButton { text = label, uiText = label, icon = icon, active = true, hasAction = true, noAttributes = true }); }
        /// <summary>
        /// Creates a slider in the device's position units that is neither saved nor grouped. Its
        /// range comes from r, with a step of at least 1, so a reported step of 0 becomes 1.
        /// </summary>
        private CPLLCSDKExtensionUISlider<long> establishSlider(int index, string label, SOLNOTECRange r)
        { var s = new CPLLCSDKExtensionUISlider<long>(hOwner, label, index, hDevice.positionUnits);
            s.Label = label;
            s.hasSave = false;
            s.useGroup = false;
            s.setRange((long)r.min, (long)r.max, Math.Max((long)r.step, 1L));
            return s;
        }
        /// <summary>
        /// Every existing button, in stop, home, recall, save order; a missing stop or home is
        /// skipped. Dispose and the establish and initialize passes iterate this.
        /// </summary>
        private IEnumerable<CPLLCSDKExtensionUIButton> allButtons
        {
            get
            {
                if (hMoveStop != null) { yield return hMoveStop; }
                if (hMoveHome != null) { yield return hMoveHome; }
                foreach (var p in hButtonPresetMove) { yield return p; }
                foreach (var p in hButtonPresetSave) { yield return p; }
                yield break;
            }
        }
        /// <summary>
        /// Elevation then azimuth, or nothing without position support.
        /// </summary>
        private IEnumerable<CPLLCSDKExtensionUISlider<long>> allSliders
        {
            get
            {
                if (hSliderElevation != null) { yield return hSliderElevation; }
                if (hSliderAzimuth != null) { yield return hSliderAzimuth; }
                yield break;
            }
        }
        /// <summary>
        /// Disposes each control that was created. The null-conditional calls and the iterators
        /// skip the controls the device lacks or the constructor never reached.
        /// </summary>
        public void Dispose()
        {
            hExtensionUIEnableDisable?.Dispose();
            hScreen?.Dispose();
            hPinCode?.Dispose();
            hDNAV?.Dispose();
            foreach (var b in allButtons) { b.Dispose(); }
            foreach (var s in allSliders) { s.Dispose(); }
        }
        /// <summary>
        /// Wires every control to this class, then writes the page and values once. Without an
        /// enable/disable control the device counts as enabled, so the full page is written
        /// straight away.
        /// </summary>
        public void Link()
        {
            try
            {
                //
                onConsole?.Invoke(string.Format(CPLLCSDKDriverResources.txtLabelErrorLink, CPLLCSDKDriverResources.txtLabelErrorDeviceConsole, hDevice.Name, hSettings.isTesting));
                if (hExtensionUIEnableDisable != null)
                {
                    hExtensionUIEnableDisable.onConsole = onConsoleFunction;
                    hExtensionUIEnableDisable.onException += onException;
                    // A later switch of this control rewrites the page through
                    // eventEnableDisableChanged and enableDisableUI.
                    hExtensionUIEnableDisable.onValueChanged += eventEnableDisableChanged;
                }
                else { enableDisableUI(true); }
                hScreen.onConsole = onConsoleFunction;
                hScreen.onException += onException;
                hPinCode.onConsole = onConsoleFunction;
                hPinCode.onException += onException;
                // The PIN control is linked before its lock events are subscribed. Both lock and
                // unlock copy its hasPinCode into the settings.
                hPinCode.Link(hSettings.isTesting);
                hPinCode.onPinLocked += eventPinLocked;
                hPinCode.onPinUnLocked += eventPinUnlocked;
                //
                if (hDNAV != null)
                {
                    hDNAV.onConsole = onConsoleFunction;
                    hDNAV.onException += onException;
                    // The jog pad reports a 1-based key number.
                    hDNAV.onKeyPressed = eventMoveListener;
                }
                // establishButton returns on a null button, so a missing stop or home needs no
                // check here.
                establishButton(hMoveStop, eventMoveStop);
                establishButton(hMoveHome, eventMoveHome);
                // j is copied on each pass because a lambda capturing i would share the single
                // loop variable and see its final value. With three presets, the buttons recall
                // presets 1, 2 and 3.
                for (int i = 0; i < hButtonPresetMove.Count; i++) { int j = i + 1; establishButton(hButtonPresetMove[i], () => { eventMoveTo(j); }); }
                for (int i = 0; i < hButtonPresetSave.Count; i++) { int j = i + 1; establishButton(hButtonPresetSave[i], () => { eventMoveSave(j); }); }
                if (hSliderElevation != null)
                {
                    hSliderElevation.onConsole = onConsoleFunction;
                    hSliderElevation.onException += onException;
                    // Moving either slider sends both axes to the device, the other axis taken
                    // from its own slider.
                    hSliderElevation.onValueChanged = eventElevationChanged;
                }
                if (hSliderAzimuth != null)
                {
                    hSliderAzimuth.onConsole = onConsoleFunction;
                    hSliderAzimuth.onException += onException;
                    hSliderAzimuth.onValueChanged = eventAzimuthChanged;
                }
                // updateUIInitialize sets isInitialized, so the updateUI call that follows skips a
                // second initialization and only refreshes the PIN.
                updateUIInitialize();
                updateUI();
            }
            catch (Exception e) { if (onException != null) { onException(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorLinking, e); } }
        }
        /// <summary>
        /// Routes each press through eventKey, so every button extends the PIN timer and runs its
        /// action only for a real, licensed device.
        /// </summary>
        private void establishButton(CPLLCSDKExtensionUIButton button, Action action)
        {
            if(button == null) { return; }
            button.onConsole = onConsoleFunction;
            button.onException += onException;
            button.onButtonPressed = () => { eventKey(button, action); };
        }
        /// <summary>
        /// Decodes jog pad keys: 1 up, 2 down, 3 left, 4 right, 5 home; any other key does nothing.
        /// The PIN timer is extended even when isDevice is false and no command is sent.
        /// </summary>
        private void eventMoveListener(long index)
        {
            onConsole?.Invoke(string.Format(CPLLCSDKDriverResources.txtLabelErrorDeviceEvent, CPLLCSDKDriverResources.txtLabelErrorDeviceConsole, hDevice.Name, index, hSettings.isDevice));
            hPinCode?.timerExtend();
            if (!hSettings.isDevice) { return; }
            switch(index - 1)
            {
                case 0: hDevice.setJogUp(); break;
                case 1: hDevice.setJogDown(); break;
                case 2: hDevice.setJogLeft(); break;
                case 3: hDevice.setJogRight(); break;
                case 4: hDevice.setHome(); break;
            }
        }
        /// <summary>
        /// Sends an absolute position with both axes in one call; only isDevice is checked, not the
        /// license.
        /// </summary>
        private void eventMoveListener(long elevation, long azimuth)
        {
            onConsole?.Invoke(string.Format(CPLLCSDKDriverResources.txtLabelErrorDevicePosition, CPLLCSDKDriverResources.txtLabelErrorDeviceConsole, hDevice.Name, elevation, azimuth, hSettings.isDevice));
            hPinCode?.timerExtend();
            if (!hSettings.isDevice) { return; }
            hDevice.setPosition(elevation, azimuth);
        }
        /// <summary>
        /// Writes the license state into the property that establishProperties stores under
        /// guidPropertyLicensed. The cast relies on that entry being a bool property, so this must
        /// run after establishProperties.
        /// </summary>
        public void licenseStateChanged(bool state)
        {
            onConsole?.Invoke(string.Format(CPLLCSDKDriverResources.txtLabelLicensed, CPLLCSDKDriverResources.txtLabelErrorDeviceConsole, hDevice.Name, state));
            ((SOLNOTECProperty<bool>)hOwner.Properties[CPLLCSDKDriverResources.guidPropertyLicensed]).Value = state;
        }
        /// <summary>
        /// Configuration items are declared between beginExtension and endExtension, and
        /// endExtension hands them to func. Items come in the order screen, PIN, enable/disable,
        /// then the addAttributes hook.
        /// </summary>
        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                onConsole?.Invoke(string.Format(CPLLCSDKDriverResources.txtLabelErrorConfiguration, CPLLCSDKDriverResources.txtLabelErrorDeviceConsole, hDevice.Name, hOwner.isTesting));
                hOwner.beginExtension(true, false);
                hScreen.establishAttributes();
                hPinCode.establishAttributes();
                hExtensionUIEnableDisable?.establishAttributes();
                addAttributes?.Invoke();
                hOwner.endExtension(func);
            }
            catch (Exception e) { if (onException != null) { onException(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorEstablishingAttributes, e); } }
        }
        /// <summary>
        /// The PIN is read first so that settings.hasPin is current before enableDisableUI rewrites
        /// the page. A missing enable/disable control counts as enabled.
        /// </summary>
        public void RetrieveAttributes()
        {
            onConsole?.Invoke(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorRetrieveAttributes);
            hPinCode?.retrieveAttributes();
            hSettings.hasPin = hPinCode?.hasPinCode ?? false;
            hScreen?.retrieveAttributes();
            hExtensionUIEnableDisable?.retrieveAttributes();
            enableDisableUI(hExtensionUIEnableDisable?.State ?? true);
        }
        /// <summary>
        /// Registers the owner's standard UI and main properties, then the licensed flag starting
        /// at true, then each existing control's properties. licenseStateChanged writes the flag
        /// added here.
        /// </summary>
        public void establishProperties()
        {
            try
            {
                onConsole?.Invoke(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorProperties);
                hOwner.Base.establishPropertiesUI();
                hOwner.Base.establishPropertiesMain();
                hOwner.Properties[CPLLCSDKDriverResources.guidPropertyLicensed] = new SOLNOTECProperty<bool>(hOwner, CPLLCSDKDriverResources.guidPropertyLicensed, null, null, null, null, false, true, false) { Value = true };
                hExtensionUIEnableDisable?.establishProperties();
                hPinCode?.establishProperties();
                hDNAV?.establishProperties();
                foreach (var b in allButtons) { b.establishProperties(); }
                foreach (var s in allSliders) { s.establishProperties(); }
            }
            catch (Exception e) { if (onException != null) { onException(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorProperties, e); } }
        }
        /// <summary>
        /// Each existing control registers its actions; absent ones are skipped.
        /// </summary>
        public void establishActions()
        {
            onConsole?.Invoke(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorActions);
            hExtensionUIEnableDisable?.establishActions();
            hPinCode?.establishActions();
            hDNAV?.establishActions();
            foreach (var b in allButtons) { b.establishActions(); }
            foreach (var s in allSliders) { s.establishActions(); }
        }
        /// <summary>
        /// Enable/disable and PIN events are always registered. Jog pad and button events are
        /// registered only when settings.hasEvents is set; the early return skips them otherwise.
        /// </summary>
        public void establishEvents()
        {
            try
            {
                onConsole?.Invoke(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorEvents);
                hExtensionUIEnableDisable?.establishEvents();
                hPinCode?.establishEvents();
                if (!hSettings.hasEvents) { return; }
                hDNAV?.establishEvents();
                foreach (var b in allButtons) { b.establishEvents(); }
            }
            catch (Exception e) { if (onException != null) { onException(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorEvents, e); } }
        }
        /// <summary>
        /// Initial values come from update, which sets the sliders and status icons unless an
        /// error, initialization or a missing license stops it.
        /// </summary>
        public void handleInitialization()
        {
            onConsole?.Invoke(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorHandling);
            update();
        }
        /// <summary>
        /// True writes the full control page with an empty notification; false writes an empty page
        /// with the not-available notification. Both values go out in one batched change, and then
        /// the status icons follow the same state.
        /// </summary>
        public void enableDisableUI(bool state)
        {
            onConsole?.Invoke(string.Format(CPLLCSDKDriverResources.txtLabelErrorEnableDisable, CPLLCSDKDriverResources.txtLabelErrorDeviceConsole, hDevice.Name, state));
            string group = state ? getUIStateNormal() : getUIStateError();
            string notification = state ? string.Empty : CPLLCSDKDriverResources.txtLabelErrorNotAvailableNotLicensed;
            using (var tasker = hOwner.Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                ((SOLNOTECProperty<string>)hOwner.Properties[CPLLCSDKDriverResources.guidPropertyuiValue]).Value = group;
                ((SOLNOTECProperty<string>)hOwner.Properties[CPLLCSDKDriverResources.guidPropertyuiNotification]).Value = notification;
            }
            updateUIStatusIcons(state);
        }
        private string getUIStateNormal()
        {
            onConsole?.Invoke(string.Format(CPLLCSDKDriverResources.txtLabelErrorGetUIStateNormal, CPLLCSDKDriverResources.txtLabelErrorDeviceConsole, hDevice.Name, hSettings.hasHome, hSettings.hasRoom, hSettings.hasTileOnly, hSettings.hasPin));
            // Stop and home share one button group, added below only when at least one of them
            // exists.
            string moveWidgets = CPLLCSDKUIX.uiButtonGroupBegin(18) + hMoveStop?.createUI(21) + hMoveHome?.createUI(21) + CPLLCSDKUIX.uiButtonGroupEnd(18);
            string presetsMove = getUIStateButtonAdd(hButtonPresetMove);
            string presetsSave = getUIStateButtonAdd(hButtonPresetSave);
            // Sections come in page order: PIN, jog pad, stop/home, recall rows, elevation,
            // azimuth, save rows. A missing control's ?.createUI gives null, which string
            // concatenation treats as empty.
            return CPLLCSDKUIX.uiHeader(hSettings.hasHome, hSettings.hasRoom, false, hSettings.hasTileOnly, hSettings.hasPin)
                 + CPLLCSDKUIX.uiPageBegin(CPLLCSDKDriverResources.txtLabelPageMain, true)
                 + hPinCode?.createUI(15)
                 + CPLLCSDKUIX.uiControlGroupBegin(CPLLCSDKDriverResources.txtLabelPageGroupMain, 12)
                 + hDNAV?.createUI(15)
                 + ((hMoveStop != null || hMoveHome != null) ? moveWidgets : string.Empty)
                 + (hButtonPresetMove.Count != 0 ? presetsMove : string.Empty)
                 + hSliderElevation?.createUI(15)
                 + hSliderAzimuth?.createUI(15)
                 + (hButtonPresetSave.Count != 0 ? presetsSave : string.Empty)
                 + CPLLCSDKUIX.uiControlGroupEnd(12)
                 + CPLLCSDKUIX.uiPageEnd()
                 + CPLLCSDKUIX.uiFooter(string.Empty);
        }
        /// <summary>
        /// Splits the buttons into rows of at most five. Seven buttons give one row of five (j = 0)
        /// and one of two (j = 5, Math.Min(5, 2)); an empty list gives an empty string.
        /// </summary>
        private static string getUIStateButtonAdd(List<CPLLCSDKExtensionUIButton> buttons)
        {
            string widgets = string.Empty;
            for (int j = 0; j < buttons.Count; j += 5)
            {
                widgets += CPLLCSDKUIX.uiButtonGroupBegin(18)
                + string.Concat(buttons.GetRange(j, Math.Min(5, buttons.Count - j)).ConvertAll(x => x.createUI(21)))
                + CPLLCSDKUIX.uiButtonGroupEnd(18);
            }
            return widgets;
        }
        /// <summary>
        /// An empty page under a header that carries only the home and room items, used while
        /// disabled.
        /// </summary>
        private string getUIStateError()
        {
            onConsole?.Invoke(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorGetUIStateError);
            return CPLLCSDKUIX.uiHeader(hSettings.hasHome, hSettings.hasRoom)
                 + CPLLCSDKUIX.uiPageBegin(CPLLCSDKDriverResources.txtLabelPageMain, true)
                 + CPLLCSDKUIX.uiPageEnd()
                 + CPLLCSDKUIX.uiFooter(string.Empty);
        }
        /// <summary>
        /// The centre icon and the status icon value both get the position text when enabled, or
        /// the error message when not. The title and close icon come from settings.
        /// </summary>
        private void updateUIStatusIcons(bool state)
        {
            string msgTitle = state ? getUIStatusMove() : CPLLCSDKDriverResources.txtLabelMsgError;
            onConsole?.Invoke(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorTitle + msgTitle);
            using (var tasker = hOwner.Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                ((SOLNOTECProperty<string>)hOwner.Properties[CPLLCSDKDriverResources.guidPropertyuiStatusIconsValueClose]).Value = hSettings.iconClose;
                ((SOLNOTECProperty<string>)hOwner.Properties[CPLLCSDKDriverResources.guidPropertyuiTitle]).Value = hSettings.uiTitle;
                ((SOLNOTECProperty<string>)hOwner.Properties[CPLLCSDKDriverResources.guidPropertyuiStatusIconsValueIconCenter]).Value = msgTitle;
                ((SOLNOTECProperty<string>)hOwner.Properties[CPLLCSDKDriverResources.guidPropertyuiIconCenter]).Value = msgTitle;
            }
        }
        /// <summary>
        /// Shows current elevation and azimuth only when the device has position support and is
        /// initialized; otherwise shows the title.
        /// </summary>
        private string getUIStatusMove()
        {
            return (hDevice.hasPosition && hDevice.isInitialized) ? string.Format(CPLLCSDKDriverResources.txtLabelPositionCurrent, hDevice.elevation.value, hDevice.azimuth.value) : hSettings.uiTitle;
        }
        /// <summary>
        /// Copies the device position into the sliders in one batched change, then refreshes the
        /// status icons. It returns early while the owner has an error, is initializing or is
        /// unlicensed.
        /// </summary>
        public void update()
        {
            onConsole?.Invoke(string.Format(CPLLCSDKDriverResources.txtLabelErrorUpdate, CPLLCSDKDriverResources.txtLabelErrorDeviceConsole, hDevice.Name, hDevice.elevation.value, hDevice.azimuth.value));
            if (hOwner.Base._hasError || hOwner.initializing || !hOwner.isLicensed) { return; }
            using (var tasker = hOwner.Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                hSliderElevation?.setValue((long)hDevice.elevation.value);
                hSliderAzimuth?.setValue((long)hDevice.azimuth.value);
            }
            updateUIStatusIcons(hExtensionUIEnableDisable?.State ?? true);
        }
        /// <summary>
        /// Initializes each existing control inside one batched change, then the status icons. It
        /// then marks the owner initialized, so updateUI runs this only once.
        /// </summary>
        public void updateUIInitialize()
        {
            onConsole?.Invoke(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorChangeUI + hSettings.uiTitle);
            using (var tasker = hOwner.Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                ((SOLNOTECProperty<string>)hOwner.Properties[CPLLCSDKDriverResources.guidPropertyuiTitle]).Value = hSettings.uiTitle;
                hExtensionUIEnableDisable?.initializeUI();
                hPinCode?.initializeUI();
                hDNAV?.initializeUI();
                foreach (var b in allButtons) { b.initializeUI(); }
                foreach (var s in allSliders) { s.initializeUI(); }
            }
            updateUIStatusIcons(hExtensionUIEnableDisable?.State ?? true);
            hOwner.isInitialized = true;
        }
        /// <summary>
        /// Uses the same guards as update and initializes on the first call. After that it
        /// refreshes only the PIN control; slider values come from update.
        /// </summary>
        public void updateUI()
        {
            try
            {
                onConsole?.Invoke(string.Format(CPLLCSDKDriverResources.txtLabelErrorUpdateUI, CPLLCSDKDriverResources.txtLabelErrorDeviceConsole, hDevice.Name, hOwner.Base._hasError, hOwner.initializing, hOwner.isLicensed, hOwner.isEnabled));
                //
                if (hOwner.Base._hasError || hOwner.initializing || !hOwner.isLicensed) { return; }
                if (!hOwner.isInitialized) { updateUIInitialize(); }
                //
                using (var tasker = hOwner.Base.PropertyChangeTracker.StartBatchedUpdate())
                {
                    hPinCode?.updateUI(true, true);
                }
            }
            catch (Exception e) { if (onException != null) { onException(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorUpdating, e); } }
        }
        /// <summary>
        /// The enable/disable control's new state rewrites the page and icons.
        /// </summary>
        private void eventEnableDisableChanged(bool status)
        {
            onConsole?.Invoke(string.Format(CPLLCSDKDriverResources.txtLabelErrorEnableDisableChanged, CPLLCSDKDriverResources.txtLabelErrorDeviceConsole, hDevice.Name, status));
            enableDisableUI(status);
        }
        /// <summary>
        /// Lock and unlock both copy whether a PIN code exists into settings, which the page header
        /// reads through hasPin.
        /// </summary>
        private void eventPinLocked()
        {
            onConsole?.Invoke(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorPinLock);
            hSettings.hasPin = hPinCode.hasPinCode;
        }
        private void eventPinUnlocked()
        {
            onConsole?.Invoke(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + CPLLCSDKDriverResources.txtLabelErrorPinUnlock);
            hSettings.hasPin = hPinCode.hasPinCode;
        }
        /// <summary>
        /// Stop and home carry no check of their own; eventKey has already tested isDevice and the
        /// license.
        /// </summary>
        private void eventMoveStop()
        {
            hDevice.setStop();
        }
        private void eventMoveHome()
        {
            hDevice.setHome();
        }
        /// <summary>
        /// preset is 1-based, as bound in Link.
        /// </summary>
        private void eventMoveTo(int preset)
        {
            onConsole?.Invoke(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + " preset recall " + preset);
            hDevice.setPresetRecall(preset);
        }
        private void eventMoveSave(int preset)
        {
            onConsole?.Invoke(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + " preset save " + preset);
            hDevice.setPresetSave(preset);
        }
        /// <summary>
        /// A button was pressed: extend the PIN timer, then run its action on the device while licensed.
        /// </summary>
        private void eventKey(CPLLCSDKExtensionUIButton button, Action action)
        {
            // Unlike the jog and slider paths, this path also requires a license before acting.
            onConsole?.Invoke(CPLLCSDKDriverResources.txtLabelErrorInitialize + hDevice.Name + " key " + button?.Id + ", isDevice " + hSettings.isDevice);
            hPinCode?.timerExtend();
            if (!hSettings.isDevice || !hOwner.isLicensed) { return; }
            action?.Invoke();
        }
        /// <summary>
        /// Pairs the new elevation with the azimuth slider's value, or with the device's azimuth
        /// when there is no azimuth slider.
        /// </summary>
        private void eventElevationChanged(long value)
        {
            eventMoveListener(value, hSliderAzimuth?.Value ?? (long)hDevice.azimuth.value);
        }
        /// <summary>
        /// Pairs the new azimuth with the elevation slider's value, or with the device's elevation
        /// when there is no elevation slider.
        /// </summary>
        private void eventAzimuthChanged(long value)
        {
            eventMoveListener(hSliderElevation?.Value ?? (long)hDevice.elevation.value, value);
        }
    }
}

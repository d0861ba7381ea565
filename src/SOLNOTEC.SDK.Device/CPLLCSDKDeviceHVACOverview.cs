/*
 * Shows a set of HVAC devices on one overview screen, up to a slot limit fixed at construction.
 * The screen holds a pin-code extension, one status button per slot, and, for each added device,
 * an HVAC extension with its own page. The owner drives setup through link, properties, actions
 * and attributes calls, and boolean flags record which of these have run, so addDevice can repeat
 * the same steps for a device that arrives late. getUI builds the whole markup string, which
 * enableDisableUI writes into an owner property. The update methods push device state into each
 * extension and copy its label and icon onto the matching slot button. The device list is guarded
 * by locking on itself; several loops work on a snapshot copy instead of holding the lock.
 */
using Crestron.SimplSharp;
using System;
using System.Linq;
using Crestron.DeviceDrivers.SDK.EntityModel;
using System.Text;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Implements the owner-facing device contract. Slot j, device j in the list, button j and page
    /// link j+1 all refer to the same position.
    /// </summary>
    public class CPLLCSDKDeviceHVACOverview : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
    {
        /// <summary>
        /// Default slot count for the constructor. The pin-code extension is always built with this
        /// value, even when a different maximum is passed in.
        /// </summary>
        public const int cMaximum = 20;
        /// <summary>
        /// Backing store for onConsole. Link hands this field straight to the sub-extensions, so
        /// they receive it without the testing check that the getter applies.
        /// </summary>
        private Action<string> consoleAction;
        public Action<string, Exception> onException;
        private readonly ICPLLCOwner owner;
        private readonly CPLLCSDKDeviceSettings ownerSettings;

        private readonly SDK.Extension.CPLLCSDKExtensionUIScreen screen;

        private readonly SDK.Extension.CPLLCSDKExtensionUIPinCode pinCode;

        /// <summary>
        /// Built once in the constructor and never resized, so its length is the slot limit that
        /// Maximum reports.
        /// </summary>
        private readonly System.Collections.Generic.List<SDK.Extension.CPLLCSDKExtensionUIStatusButton> buttons = new System.Collections.Generic.List<SDK.Extension.CPLLCSDKExtensionUIStatusButton>();

        /// <summary>
        /// Pairs a device with the HVAC extension that renders it; both are fixed when the item is
        /// created in addDevice.
        /// </summary>
        private class HVACItem
        {
            public SOLNOTEC.BaseClass.CPLLCHVACDevice device;

            public SDK.Extension.CPLLCSDKExtensionUIHVAC extension;
        }

        private readonly System.Collections.Generic.List<HVACItem> devices = new System.Collections.Generic.List<HVACItem>();

        /// <summary>
        /// Each flag is set once its setup phase has run. addDevice reads them to replay those
        /// phases on a new item.
        /// </summary>
        private bool isLinked, isPropertiesEstablished, isActionsEstablished, isAttributesRetrieved;

        public CPLLCSDKDeviceHVACOverview(ICPLLCOwner owner, SOLNOTEC.BaseClass.SOLNOTECBaseDevice device, int maximum = cMaximum)
        {
            this.owner = owner;
            ownerSettings = owner.Settings;

            // Clamps the slot count to at least one, so a maximum of 0 or -5 still yields a single
            // button.
            maximum = Math.Max(1, maximum);

            screen = new SDK.Extension.CPLLCSDKExtensionUIScreen(owner, device, ownerSettings, 10);

            pinCode = new SDK.Extension.CPLLCSDKExtensionUIPinCode(owner, device, ownerSettings, cMaximum);

            // Creates one button per slot. Button j gets navigation link j+1 and extension id 100
            // + j, so slot 0 uses id 100 and slot 19 uses id 119.
            for (int j = 0; j < maximum; j++)
            {
                SDK.Extension.CPLLCSDKUIXButton button = new SDK.Extension.CPLLCSDKUIXButton()
                {
                    index = j,

                    hasAction = true,
                    hasNavigation = true,

                    navigation = uiOverviewButtonLink(j),
                    hasStatusIcon = true,
                    text = p.ez(51315469),
                    uiText = p.ez(51315576),
                    uiFeedback = string.Empty,
                    icon = string.Empty,
                };

                buttons.Add(
                    new SDK.Extension.CPLLCSDKExtensionUIStatusButton(
                        owner,
                        ownerSettings.coverType,
                        100 + j,
                        button)
                    {
                        hasSequence = false,
                        hasEvent = false
                    });
            }
        }

        public Action<string> onConsole
        {
            get
            {
                // Returns the action only when testing. A null owner also counts as testing: null
                // ?? true gives true, the negation gives false, and the action is returned.
                if (!(owner?.isTesting ?? true))
                {
                    return null;
                }
                return consoleAction;
            }
            set
            {
                consoleAction = value;
            }
        }

        /// <summary>
        /// Reads the count under the list lock so it is consistent with concurrent addDevice calls.
        /// </summary>
        public int Count
        {
            get
            {
                lock (devices)
                {
                    return devices.Count;
                }
            }
        }

        /// <summary>
        /// Reports the clamped constructor maximum, not cMaximum. addDevice uses it as the hard cap
        /// on devices.
        /// </summary>
        public int Maximum { get { return buttons.Count; } }

        /// <summary>
        /// Converts a zero-based slot to a one-based value, so slot 0 formats with 1. The result
        /// serves as the page link and as part of the page sub-title property key.
        /// </summary>
        private static string uiOverviewButtonLink(int j)
        {
            return string.Format(p.ez(51315558), (j + 1));
        }

        private static string uiOverviewButtonName(int j)
        {
            return string.Format(p.ez(51315547), (j + 1));
        }

        /// <summary>
        /// Disposes the sub-extensions first, then each device extension under the lock, then
        /// clears the list. The button list is kept, so Maximum is unchanged afterwards.
        /// </summary>
        public void Dispose()
        {
            screen?.Dispose();

            pinCode?.Dispose();

            foreach (var item in buttons)
            {
                item.Dispose();
            }

            lock (devices)
            {
                foreach (var item in devices)
                {
                    item.extension.Dispose();
                }
                devices.Clear();
            }
        }

        /// <summary>
        /// Wires console and exception handlers into every sub-extension and links existing
        /// devices. Any failure is reported through onException rather than thrown. The screen only
        /// receives handlers and is not linked itself.
        /// </summary>
        public void Link()
        {
            try
            {
                onConsole?.Invoke(string.Format(p.ez(51315531), p.ez(51315644), ownerSettings.isTesting));

                screen.onConsole = consoleAction;
                screen.onException = onException;

                pinCode.onConsole = consoleAction;
                pinCode.onException = onException;
                pinCode.Link(ownerSettings.isTesting);
                // Both locking and unlocking resync ownerSettings.hasPin, which getUI later reads
                // when building the header.
                pinCode.onPinLocked = () => pinChanged();
                pinCode.onPinUnLocked = () => pinChanged();

                foreach (var item in buttons)
                {
                    item.onConsole = consoleAction;
                    item.onException = onException;
                    // Pressing any slot button extends the pin timer, so browsing the overview
                    // keeps the unlocked state alive.
                    item.onButtonPressed = () => extendPinTimer();
                }

                lock (devices)
                {
                    foreach (var item in devices)
                    {
                        Link(item);
                    }

                    // The flag is set while the list is still locked. A device added afterwards
                    // therefore finds isLinked true and links itself in addDevice.
                    isLinked = true;
                }
            }
            catch (Exception exception)
            {
                onException?.Invoke(p.ez(51315615), exception);
            }
        }

        /// <summary>
        /// Wires one device extension. When hasClick is set, a press builds an overlay dialog
        /// holding that extension and shows it as a sub-page titled with the device name in upper
        /// case.
        /// </summary>
        private void Link(HVACItem item)
        {
            onConsole?.Invoke(p.ez(51315685) + item.device.Name);
            item.extension.onConsole = consoleAction;
            item.extension.onException = onException;
            item.extension.onButtonPressed = () =>
            {
                if (ownerSettings.hasClick)
                {
                    SDK.Extension.CPLLCSDKUIXBuilder xDialog = new SDK.Extension.CPLLCSDKUIXBuilder(
                        owner,
                        item.device.Name.ToUpper(),
                        null, -1,
                        false);

                    xDialog.begin(2, -1, 1);

                    xDialog.add(item.extension);

                    xDialog.end();

                    xDialog.build(SDK.Extension.CPLLCSDKUIXBuilder.Notification.OVERLAY);

                    screen?.showSubPage(xDialog.uiPage.DialogName, item.device.Name.ToUpper());
                }
            };
            // Any state change in the extension refreshes only this device's slot button.
            item.extension.onStateChanged = (n, v) => updateButtonValues(item);
            item.extension.Link(ownerSettings.isTesting);
        }

        /// <summary>
        /// Adds a device to the next free slot and returns false if the device is null, already
        /// present, or every slot is taken. Each device gets its own settings copied from the
        /// owner: its name becomes coverType, saved state, actions and events are turned off, and
        /// inOverview is on. The extension id is 1000 + index * 100, so the third device (index 2)
        /// gets 1200.
        /// </summary>
        public bool addDevice(SOLNOTEC.BaseClass.CPLLCHVACDevice device)
        {
            try
            {
                onConsole?.Invoke(p.ez(51315662) + (device?.ID) + p.ez(51332203) + device?.Name);

                if (device == null) { return false; }

                HVACItem item;
                int index;

                lock (devices)
                {
                    if (devices.Any(i => i.device == device) || devices.Count >= Maximum)
                    {
                        return false;
                    }

                    // The new item's list position is its slot. No shown code removes a single
                    // device, so positions stay stable until Dispose clears the list.
                    index = devices.Count;

                    CPLLCSDKDeviceSettings settings = new CPLLCSDKDeviceSettings();

                    settings.coverType = device.Name;
                    settings.isDevice = ownerSettings.isDevice;
                    settings.isTesting = ownerSettings.isTesting;

                    settings.tempScale = ownerSettings.tempScale;

                    settings.useSaveState = false;

                    settings.hasActions = false;
                    settings.hasEvents = false;

                    settings.inOverview = true;

                    item = new HVACItem()
                    {
                        device = device,
                        extension = new SDK.Extension.CPLLCSDKExtensionUIHVAC(owner, device, settings, 1000 + index * 100, false)
                        {
                        },
                    };

                    devices.Add(item);
                }

                // Replays the phases that have already run, in the order link, properties,
                // actions, attributes, and outside the lock.
                if (isLinked) { Link(item); }
                if (isPropertiesEstablished) { establishProperties(index, item); }
                if (isActionsEstablished) { item.extension.establishActions(); }
                if (isAttributesRetrieved) { item.extension.retrieveAttributes(); }

                // Once the owner is initialized, the new device needs its UI initialized, the
                // markup rebuilt to include its button and page, and its button and the count
                // title refreshed.
                if (owner.isInitialized)
                {
                    item.extension.initializeUI();
                    enableDisableUI(true);
                    updateButtonValues(item);
                    updateCount();
                }

                return true;
            }
            catch (Exception exception)
            {
                onException?.Invoke(p.ez(51314714), exception);
                // Any exception during the add is reported and turned into a false result.
                return false;
            }
        }

        /// <summary>
        /// Finds a device's item by ==, or returns null if the device was never added.
        /// </summary>
        private HVACItem getDevice(SOLNOTEC.BaseClass.SOLNOTECBaseDevice device)
        {
            lock (devices)
            {
                return devices.FirstOrDefault(i => i.device == device);
            }
        }

        /// <summary>
        /// Returns -1 for an item that is not in the list.
        /// </summary>
        private int indexOf(HVACItem i)
        {
            lock (devices)
            {
                return devices.IndexOf(i);
            }
        }

        /// <summary>
        /// Writes to the boolean property that establishProperties creates under the same key, so
        /// it depends on that method having run first.
        /// </summary>
        public void licenseStateChanged(bool state)
        {
            ((SOLNOTECProperty<bool>)owner.Properties[p.ez(51339533)]).Value = state;
        }

        /// <summary>
        /// Wraps only the screen and pin-code attribute setup between owner.beginExtension and
        /// endExtension, which receives func. Device extensions are not involved, and no flag is
        /// set here.
        /// </summary>
        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                onConsole?.Invoke(p.ez(51314791));

                owner.beginExtension(true, false);

                screen.establishAttributes();
                pinCode.establishAttributes();

                owner.endExtension(func);
            }
            catch (Exception exception)
            {
                onException?.Invoke(p.ez(51314791), exception);
            }
        }

        /// <summary>
        /// Has no exception handler, so failures reach the caller. The pin code is read first
        /// because hasPin must be set before enableDisableUI rebuilds the header.
        /// </summary>
        public void RetrieveAttributes()
        {
            onConsole?.Invoke(p.ez(51314874));

            pinCode.retrieveAttributes();

            ownerSettings.hasPin = pinCode.hasPinCode;

            screen.retrieveAttributes();

            lock (devices)
            {
                foreach (var item in devices)
                {
                    item.extension.retrieveAttributes();
                }
            }

            // Set after the existing devices are handled; any device added from now on retrieves
            // its own attributes in addDevice.
            isAttributesRetrieved = true;

            enableDisableUI(true);
        }

        /// <summary>
        /// Creates the owner's UI and main properties, a boolean property initialized to true, the
        /// pin-code properties and every button's properties. It then creates the per-slot
        /// properties for devices already added, working from a snapshot so establishProperties(j,
        /// item) runs outside the lock.
        /// </summary>
        public void establishProperties()
        {
            try
            {
                onConsole?.Invoke(p.ez(51314830));

                owner.Base.establishPropertiesUI();
                owner.Base.establishPropertiesMain();

                owner.Properties[p.ez(51339533)] = new SOLNOTECProperty<bool>(owner, p.ez(51339533))
                {
                    Value = true
                };

                pinCode.establishProperties();

                foreach (var item in buttons)
                {
                    item.establishProperties();
                }
                // Set before the device loop, so any device added from here on creates its own
                // per-slot properties in addDevice.
                isPropertiesEstablished = true;

                int j;
                System.Collections.Generic.List<HVACItem> items;
                lock (devices)
                {
                    items = devices.ToList();
                }

                for (j = 0; j < items.Count; j++)
                {
                    establishProperties(j, items[j]);
                }
            }
            catch (Exception exception)
            {
                onException?.Invoke(p.ez(51314830), exception);
            }
        }

        /// <summary>
        /// Slot j's button-name property holds the device name, and the sub-title property of page
        /// j starts empty. The device extension then creates its own properties.
        /// </summary>
        private void establishProperties(int j, HVACItem item)
        {
            onConsole?.Invoke(string.Format(p.ez(51314885), p.ez(51315644), j, item.device.Name));

            owner.Properties[uiOverviewButtonName(j)] = new SOLNOTECProperty<string>(owner, uiOverviewButtonName(j))
            {
                Value = item.device.Name,
            };
            owner.Properties[SDK.Extension.CPLLCSDKUIX.uiPageSubTitle(uiOverviewButtonLink(j))] = new SOLNOTECProperty<string>(owner, SDK.Extension.CPLLCSDKUIX.uiPageSubTitle(uiOverviewButtonLink(j)))
            {
                Value = string.Empty,
            };

            item.extension.establishProperties();
        }

        /// <summary>
        /// Also sets the flag that makes later addDevice calls establish their own actions.
        /// </summary>
        public void establishActions()
        {
            onConsole?.Invoke(p.ez(51314991));

            pinCode.establishActions();

            foreach (var item in buttons)
            {
                item.establishActions();
            }

            isActionsEstablished = true;

            lock (devices)
            {
                foreach (var item in devices)
                {
                    item.extension.establishActions();
                }
            }
        }

        /// <summary>
        /// Only the pin-code extension registers events; buttons and devices have events disabled.
        /// </summary>
        public void establishEvents()
        {
            onConsole?.Invoke(p.ez(51315041));
            pinCode.establishEvents();
        }

        public void handleInitialization()
        {
            onConsole?.Invoke(p.ez(51315120));
        }

        /// <summary>
        /// The state argument is only logged. Every call rebuilds the full markup and stores it in
        /// a single batched property update.
        /// </summary>
        public void enableDisableUI(bool state)
        {
            onConsole?.Invoke(string.Format(p.ez(51315078), p.ez(51315644), state));

            var ui = getUI();

            using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                ((SOLNOTECProperty<string>)owner.Properties[p.ez(51347056)]).Value = ui;
            }

            onConsole?.Invoke(p.ez(51315172) + Environment.NewLine + ui);
        }

        /// <summary>
        /// Buttons are emitted only for occupied slots, sized 15 when there are two or more devices
        /// and 12 otherwise. With zero or one device the buttons appear bare; with more they are
        /// wrapped in a control group. Each device gets its own page keyed by its slot's link,
        /// wrapping its extension UI in a size-12 group.
        /// </summary>
        private string getUI()
        {
            onConsole?.Invoke(string.Format(p.ez(51315147), p.ez(51315644), ownerSettings.hasHome, ownerSettings.hasRoom, ownerSettings.hasClick, ownerSettings.hasPin));

            System.Collections.Generic.List<HVACItem> items;

            lock (devices)
            {
                items = devices.ToList();
            }
            StringBuilder dynamicUIButtons = new StringBuilder();
            for (int k = 0; k < items.Count; k++)
            {
                // Indexing buttons by the device count is in range because addDevice caps the
                // count at Maximum, which is the button count.
                dynamicUIButtons.Append(buttons[k].createUI(items.Count > 1 ? 15 : 12));
            }

            StringBuilder dynamicUIPages = new StringBuilder();
            for (int j = 0; j < items.Count; j++)
            {
                dynamicUIPages.Append(
                    SDK.Extension.CPLLCSDKUIX.uiPageBegin(uiOverviewButtonLink(j), p.ez(51322388) + uiOverviewButtonName(j) + p.ez(51322396)) +
                    SDK.Extension.CPLLCSDKUIX.uiControlGroupBegin(12) +
                    items[j].extension.createUI(15) +
                    SDK.Extension.CPLLCSDKUIX.uiControlGroupEnd(12) +
                    SDK.Extension.CPLLCSDKUIX.uiPageEnd());
            }

            string ui =
                SDK.Extension.CPLLCSDKUIX.uiHeader(ownerSettings.hasHome, ownerSettings.hasRoom, ownerSettings.hasClick, ownerSettings.hasTileOnly, ownerSettings.hasPin) +

                SDK.Extension.CPLLCSDKUIX.uiPageBegin(p.ez(51347177), true) +
                pinCode.createUI(15) +
                (items.Count <= 1 ? dynamicUIButtons.ToString() : SDK.Extension.CPLLCSDKUIX.uiControlGroupBegin(p.ez(51347158), 12) + dynamicUIButtons + SDK.Extension.CPLLCSDKUIX.uiControlGroupEnd(12)) +
                SDK.Extension.CPLLCSDKUIX.uiPageEnd() +

                dynamicUIPages +

                SDK.Extension.CPLLCSDKUIX.uiFooter(string.Empty);

            return ui;
        }

        /// <summary>
        /// Refreshes one device and is ignored for an unknown device or while the owner has an
        /// error, is initializing, or is unlicensed. On the first accepted call it runs the
        /// one-time UI initialization.
        /// </summary>
        public void update(SOLNOTEC.BaseClass.SOLNOTECBaseDevice device)
        {
            try
            {
                onConsole?.Invoke(p.ez(51322372) + device?.ID);

                var item = getDevice(device);
                if (item == null || owner.Base._hasError || owner.initializing || !owner.isLicensed)
                {
                    return;
                }

                if (!owner.isInitialized)
                {
                    updateUIInitialize();
                }

                // Device values are pulled into the extension only when isDevice is set; the UI
                // refresh runs either way.
                if (ownerSettings.isDevice)
                {
                    item.extension.updateDeviceValues();
                }

                item.extension.updateUI(true, true);

                updateButtonValues(item);
            }
            catch (Exception exception)
            {
                onException?.Invoke(p.ez(51322479), exception);
            }
        }

        /// <summary>
        /// Logs, then delegates to updateUI for every device.
        /// </summary>
        public void update()
        {
            onConsole?.Invoke(p.ez(51322479));
            updateUI();
        }

        /// <summary>
        /// Initializes the title, pin code, buttons and device extensions in one batched update.
        /// Only then does it set owner.isInitialized, which makes later addDevice calls initialize
        /// their own UI.
        /// </summary>
        public void updateUIInitialize()
        {
            onConsole?.Invoke(p.ez(51322551));

            using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                // Update Header Title
                ((SOLNOTECProperty<string>)owner.Properties[p.ez(51347223)]).Value = ownerSettings.uiTitle;
                
                pinCode.initializeUI();

                foreach (var item in buttons)
                {
                    item.initializeUI();
                }

                lock (devices)
                {
                    foreach (var item in devices)
                    {
                        item.extension.initializeUI();
                    }
                }
            }

            owner.isInitialized = true;
            updateCount();
        }

        /// <summary>
        /// Uses the same guard and lazy initialization as update(device), then refreshes the pin
        /// code and every device from a snapshot inside one batch. The count title is refreshed
        /// afterwards.
        /// </summary>
        public void updateUI()
        {
            try
            {
                onConsole?.Invoke(string.Format(p.ez(51322507), p.ez(51315644), owner.Base._hasError, owner.initializing, owner.isLicensed));

                if (owner.Base._hasError || owner.initializing || !owner.isLicensed)
                {
                    return;
                }

                if (!owner.isInitialized)
                {
                    updateUIInitialize();
                }

                System.Collections.Generic.List<HVACItem> items;
                lock (devices)
                {
                    items = devices.ToList();
                }

                using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
                {
                    pinCode.updateUI(true, true);
                    foreach (var item in items)
                    {
                        if (ownerSettings.isDevice)
                        {
                            item.extension.updateDeviceValues();
                        }

                        item.extension.updateUI(true, true);
                        updateButtonValues(item);
                    }
                }

                updateCount();
            }
            catch (Exception exception)
            {
                onException?.Invoke(p.ez(51322578), exception);
            }
        }

        /// <summary>
        /// Copies the device's name, label and icon onto the button at its list position. An item
        /// no longer in the list, such as after Dispose, gives -1 and is skipped.
        /// </summary>
        private void updateButtonValues(HVACItem item)
        {
            int j = indexOf(item);
            if (j < 0) return;

            onConsole?.Invoke(string.Format(p.ez(51322684), p.ez(51315644), j, item.device.Name));
            buttons[j].updateUI(
                item.device.Name,
                item.extension.getLabel(),
                item.extension.getIcon(),
                p.ez(51315576),
                true,
                true);
        }

        /// <summary>
        /// Exactly one device uses a fixed title. Any other count, including zero, formats the
        /// number into a second pattern. The same title goes into two properties together with the
        /// close icon.
        /// </summary>
        private void updateCount()
        {
            int number = Count;
            onConsole?.Invoke(
                string.Format(p.ez(51322646), p.ez(51315644), number));

            string title =
                number == 1 ?
                    p.ez(51322725) :
                    string.Format(p.ez(51322639), number);

            using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                ((SOLNOTECProperty<string>)owner.Properties[p.ez(51347238)]).Value = ownerSettings.iconClose;
                ((SOLNOTECProperty<string>)owner.Properties[p.ez(51347037)]).Value = title;
                ((SOLNOTECProperty<string>)owner.Properties[p.ez(51347020)]).Value = title;
            }
        }

        /// <summary>
        /// Keeps the setting that getUI reads for the header in step with the pin-code extension.
        /// </summary>
        private void pinChanged()
        {
            ownerSettings.hasPin = pinCode.hasPinCode;
        }

        private void extendPinTimer()
        {
            // The null-conditional has no effect after construction, because the constructor
            // always assigns pinCode.
            pinCode?.timerExtend();
        }
    }
}

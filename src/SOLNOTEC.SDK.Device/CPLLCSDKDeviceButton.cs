using Crestron.DeviceDrivers.SDK.EntityModel;
using System;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;
using Crestron.DeviceDrivers.EntityModel.Data;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// SOLNOTEC SDK Control Button Container Classes
    /// </summary>
    /// <remarks>
    /// The Control Button Container class is used to manage the extensions.  This class will also provide communictions between the extensions and other software modules.
    /// In addition the class is used to expose the device to the UX, and create the UI that will allow for control of the device and adjusting the settings.</remarks>
    public class CPLLCSDKDeviceButton : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
    {
        #region Fields
        private Action<string> consoleAction;                                                                                                   // The console message handler
        /// <summary>
        /// The action taken when an exception is reported
        /// </summary>
        public Action<string, Exception> onException;
        /// <summary>
        /// The action taken to establish additional attributes
        /// </summary>
        public Action addAttributes;
        private CPLLCSDKExtensionUIScreen screen;                                                                                               // The screen display control
        private CPLLCSDKExtensionUIEnableDisable enableDisable;                                                                                 // The enable/disable control
        private CPLLCSDKExtensionUIButton button;                                                                                               // The button control
        private CPLLCSDKUIXButton closeButton;                                                                                                   // The close button
        private SOLNOTECButtonDevice device;                                                                                                       // The device
        private ICPLLCOwner owner;                                                                                                              // The driver container
        private CPLLCSDKDeviceSettings settings;                                                                                                // The settings data
        private bool sending;                                                                                                                   // The sending state
        #endregion                                                                                                                              // Fields
        #region Constructors
        /// <summary>
        /// SOLNOTEC Control Button Container Class Constructor
        /// </summary>
        /// <remarks>
        /// </remarks>
        /// <param name="owner">The SOLNOTEC SDK Driver Container.  This will provide the interface to the Crestron composite driver
        /// structure and provide communication services to extensions and other functional modules.</param>
        /// <param name="device">The <c>SOLNOTECButtonDevice</c> to use for controlling.</param>
        public CPLLCSDKDeviceButton(ICPLLCOwner owner, SOLNOTECButtonDevice device)
        {
            try
            {
                this.onException = owner.Base.onException;                                                                                           // Report through the owner until the caller sets its handler
                #region Establish The Driver Container and the Device
                setDevice(device);                                                                                                                    // Create the device
                setOwner(owner);                                                                                                            // Create the driver
                setSettings(owner.Settings);                                                                                         // Retrieve the settings data
                #endregion                                                                                                           // Establish The Driver Container and the Device
                #region Add Common Attributes
                setCloseButton(CPLLCSDKUIX.closeButton(getSettings()));                                                               // Create the close button
                getCloseButton().id = string.Empty;                                                                        // Set the id to an empty string so that it  won't send a serial command to the device
                if (getSettings().hasEnableDisable)
                {   // Check if the control button will have the enable/disable control
                    setEnableDisable(new CPLLCSDKExtensionUIEnableDisable(getOwner(), p.ez(51339273), 0));                                        // Create the enable/disable control
                } // Check if the control button will have the enable/disable control
                setScreen(new CPLLCSDKExtensionUIScreen(getOwner(), getDevice(), getSettings(), 10));                                // Create the screen display control
                setButton(new CPLLCSDKExtensionUIButton(getOwner(), null, 30, getCloseButton()));        // Create the button control
                #endregion                                                                                                  // Add Common Attributes
            }
            catch (Exception e)
            {
                this.onException?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51339349), e);
            }
        }
        #endregion                                                                                                   // Constructors
        #region Access Methods
        /// <summary>
        /// Gets or sets the action taken when there is console information
        /// </summary>
        /// <value>
        /// Null if Testing is not enabled otherweise the method that will handle console messages.
        /// </value>
        public Action<string> onConsole
        {
            get
            {
                if (!(getOwner()?.isTesting ?? true))                                                                                 // check if testing is not enabled or team doesn't exist
                {                                                                                                                               // then
                    return null;                                                                                                                // return null
                }
                return this.consoleAction;
            }
            set { this.consoleAction = value; }
        }

        /// <summary>
        /// Gets the screen control.
        /// </summary>
        /// <returns>The screen control created by the UI Screen Control Extension</returns>
        private CPLLCSDKExtensionUIScreen getScreen() { return this.screen; }

        /// <summary>
        /// Sets the screen control
        /// </summary>
        /// <value>The screen control created by the UI Screen Control Extension</value>
        private void setScreen(CPLLCSDKExtensionUIScreen b) { this.screen = b; }

        /// <summary>
        /// Gets the enableDisable control.
        /// </summary>
        /// <returns>The enable/disable control created by the UI Enable - Disable Control Extension</returns>
        private CPLLCSDKExtensionUIEnableDisable getEnableDisable() { return this.enableDisable; }

        /// <summary>
        /// Sets the enableDisable control.
        /// </summary>
        /// <value>The enable/disable control created by the UI Enable - Disable Control Extension</value>
        private void setEnableDisable(CPLLCSDKExtensionUIEnableDisable b) { this.enableDisable = b; }

        /// <summary>
        /// Gets the button control.
        /// </summary>
        /// <returns>The button control created by the UI Button Control Extension</returns>
        private CPLLCSDKExtensionUIButton getButton() { return this.button; }

        /// <summary>
        /// Sets the button control.
        /// </summary>
        /// <value>The button control created by the UI Button Control Extension</value>
        private void setButton(CPLLCSDKExtensionUIButton b) { this.button = b; }

        /// <summary>
        /// Gets the close button.
        /// </summary>
        /// <remarks>
        /// The close button internally to the extensions
        /// </remarks>
        /// <returns>The close button used by the extensions to exit out of the control.</returns>
        private CPLLCSDKUIXButton getCloseButton() { return this.closeButton; }

        /// <summary>
        /// Sets the close button.
        /// </summary>
        /// <remarks>
        /// Creates the close button used internally by the extensions
        /// </remarks>
        /// <param name="b">The close button to use to exit out of the control UI.</param>
        private void setCloseButton(CPLLCSDKUIXButton b) { this.closeButton = b; }

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>
        /// The device created by the drivers initialization
        /// </value>
        internal SOLNOTECButtonDevice getDevice() { return this.device; }

        /// <summary>
        /// Sets the device.
        /// </summary>
        /// <value>
        /// The device created by the drivers initialization.
        /// </value>
        internal void setDevice(SOLNOTECButtonDevice b) { this.device = b; }

        /// <summary>
        /// Gets the driver container.
        /// </summary>
        /// <value>
        /// The driver container created by the drivers initialization.
        /// </value>
        internal ICPLLCOwner getOwner() { return this.owner; }

        /// <summary>
        /// Sets the driver container.
        /// </summary>
        /// <value>
        /// The driver container created by the drivers initialization.
        /// </value>
        internal void setOwner(ICPLLCOwner b) { this.owner = b; }

        /// <summary>
        /// Gets the data from the driver container's data element
        /// </summary>
        internal CPLLCSDKDeviceSettings getSettings() { return this.settings; }

        /// <summary>
        /// Stores the data from the driver container's data element
        /// </summary>
        internal void setSettings(CPLLCSDKDeviceSettings b) { this.settings = b; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="CPLLCSDKDeviceButton"/> is sending.
        /// </summary>
        /// <value>
        ///   <c>true</c> if sending; otherwise, <c>false</c>.
        /// </value>
        private bool getSending() { return this.sending; }

        /// <summary>
        /// Sets a value indicating whether this <see cref="CPLLCSDKDeviceButton"/> is sending.
        /// </summary>
        /// <value>
        ///   <c>true</c> if sending; otherwise, <c>false</c>.
        /// </value>
        private void setSending(bool b) { this.sending = b; }
        #endregion                                                                                                    // Access Methods
        #region Destructors
        /// <summary>
        /// Disposes the Class and all of its extensions objects
        /// </summary>
        public void Dispose()
        {
            getEnableDisable()?.Dispose();                                                                                                      // Dispose the enableDisable control
            getScreen()?.Dispose();                                                                                                              // Dispose the screen display control
            getButton()?.Dispose();                                                                                                              // Dispose the button control
        }
        #endregion                                                                                                                               // Destructors
        #region ICPLLCDevice Members
        #region Operational Methods
        /// <summary>
        ///  Connects any outside Class Events used by the container and its extensions
        /// </summary>
        public void Link()
        {
            try
            {
                this.onConsole?.Invoke(string.Format(p.ez(51339336), p.ez(51339427), getDevice().Name, getSettings().isTesting));   // Provide console information
                if (getEnableDisable() != null)                                                                                                 // check if the control has ui's
                {                                                                                                                               // then
                    this.getEnableDisable().onConsole = consoleAction;                                                                          // Set the console event
                    this.getEnableDisable().onException += this.onException;                                                                    // Set the onException
                    this.getEnableDisable().onValueChanged += this.onEnableDisableChanged;                                                      // Link the value event to an internal event handler
                }
                else
                {
                    this.enableDisableUI(true);
                }
                this.getScreen().onConsole = consoleAction;                                                             // Set the console event
                this.getScreen().onException += this.onException;                                                       // Set the onException
                this.getButton().onConsole = consoleAction;                                                      // Set the console event
                this.getButton().onException += this.onException;                                                // Set the onException
                this.getButton().onButtonPressed = this.buttonPressed;                                    // Create the button press event
                this.getButton().Link(getSettings().isTesting);                                                                                 // Set the ui's test option
                this.updateUIInitialize();                                                                                      // Set the ui initialization
                this.updateUI();                                  // Update the user interface
            }
            catch (Exception e)
            {
                this.onException?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51339420), e);     // report the exception if one is available
            }
        }

        /// <summary>
        /// Perform the action to be taken when the license state has changed
        /// </summary>
        public void licenseStateChanged(bool state)
        {
        }
        #endregion                                                                                                             // Operational Methods
        #region Driver Methods
        /// <summary>
        /// Establishes the customizable attributes (class instance parameters)
        /// </summary>
        /// <remarks>
        /// Establishes the customizable attributes for the driver
        /// A customizable attribute can is a class instance parameter that
        /// can be modified without re-generating the code
        /// <para>
        /// Examples of customizable attributes include folder names, login
        /// names, passwords, etc...
        /// </para>
        /// </remarks>
        /// <param name="func">The condiguration intialization values</param>
        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                this.onConsole?.Invoke(string.Format(p.ez(51339402), p.ez(51339427), getDevice().Name, getOwner().isTesting, getSettings().hasUi));  // Provide console information

                getOwner().beginExtension(true, false);                                                                                                     // Check if an extension was already established, abort if it has
                this.getScreen()?.establishAttributes();                                                                                                 // Establish the ui control's attributes
                this.getButton()?.establishAttributes();                                                                        // Establish the button control's attributes
                this.getEnableDisable()?.establishAttributes();                                                                                              // Establish the enable/disable control's attributes
                this.addAttributes?.Invoke();                                                                                                       // Establish the additional class attributes
                getOwner().endExtension(func);                                                                                                                  // Complete the driver loading process
            }
            catch (Exception e)
            {
                this.onException?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51339478), e);     // report the exception if one is available
            }
        }

        /// <summary>
        /// Processes the attribute values
        /// </summary>
        /// <remarks>
        /// Takes the attributes established during the establish attributes
        /// as manipulates or assigns them as needed to provide the functionality
        /// of the driver.
        /// </remarks>
        public void RetrieveAttributes()
        {
            this.onConsole?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51339570));
            this.getScreen()?.retrieveAttributes();                                                                                                 // Retrieve the ui control's attributes
            this.getButton()?.retrieveAttributes();                                                                        // Retrieve the button control's attributes
            this.getEnableDisable()?.retrieveAttributes();                                                                                              // Retrieve the enable/disable control's attributes
            if (this.getEnableDisable() != null)
            {
                this.enableDisableUI(this.getEnableDisable().State);                                    // Update the user interface based on the enableDisable extension
            }
        }

        /// <summary>
        /// Establishes the "externally" accessible properties.
        /// </summary>
        /// <remarks>
        /// Exposes the class" properties to allow external entities the ability
        /// to query the driver to determine the state of the driver.
        /// </remarks>
        public void establishProperties()
        {
            try
            {
                this.onConsole?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51339537));    // Provide console information
                getOwner().Base.establishPropertiesUI();                                                                                                        // Establish the user interface properties for the Device
                getOwner().Base.establishPropertiesMain();                                                                                                      // Establish the main properties for the device
                getOwner().Properties[p.ez(51339533)] = new SOLNOTECProperty<bool>(getOwner(), p.ez(51339533), null, null, null, null, false, true, false, null, null) { Value = true };      // Set this button as a button so that the driver factory knows not to use the capabilities of the button
                getEnableDisable()?.establishProperties();             // Establish the ui's properties
                getButton()?.establishProperties();                                                                             // Establish the button's properties
            }
            catch (Exception e)
            {
                this.onException?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51339537), e);     // report the exception if one is available
            }
        }

        /// <summary>
        /// Establishes the device Action elements.
        /// </summary>
        /// <remarks>
        /// Creates the action elements and assigns the method(s) that will
        /// be called when the action element is executed.
        /// </remarks>
        public void establishActions()
        {
            this.onConsole?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51339626));
            this.getEnableDisable()?.establishActions();                                                                          // Establish the ui's actions
            this.getButton()?.establishActions();                                                                                  // Establish the button's actions
            SOLNOTECAction.UI(getOwner(), p.ez(51339589)).onExecuted += this.onActionExecuted;            // Add the event handler
        }        /// <summary>
        /// Called when [button pressed].
        /// </summary>
        /// <param name="actionID">The action identifier.</param>
        /// <param name="data">The data.</param>
        private void onActionExecuted(string actionID, System.Collections.Generic.IDictionary<string, DriverEntityValue> data)
        {
            this.onConsole?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51347446));
            this.buttonPressed();        // Call the internal on button pressed command
            this.triggerEvent();         // Trigger event to check if there are feedback items affected
        }

        /// <summary>
        /// Establishes the device Event elements.
        /// </summary>
        /// <remarks>
        /// Creates the event elements and select the event that called the
        /// event connection process;  allowing entities to "watch" for the
        /// triggering event and then perform an action or process data.
        /// </remarks>
        public void establishEvents()
        {
            try
            {
                this.onConsole?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51339653));      // Provide console information
                this.getEnableDisable()?.establishEvents();                                                                                                     // Establish the enableDisable control's events
                if (!getSettings().hasEvents)
                {                                                                                                               // Check if the ui's events should be used
                    return;                                                                                                                                     // Do not setup events
                }                                                                                                                                               // Check if the ui's events should be used
                this.getButton()?.establishEvents();                                                                                                             // Establish the button control's events
            }
            catch (Exception e)
            {
                this.onException?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51339653), e);     // report the exception if one is available
            }
        }

        /// <summary>
        /// Triggers the device event.
        /// </summary>
        /// <remarks>
        /// Triggers the device event to update  any system monitoring the
        /// device 's state.
        /// </remarks>
        public void triggerEvent()
        {
            this.onConsole?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51339773));                                                    // Provide console information
            this.getButton()?.triggerEvent();                                                                                         // Call the button events trigger
        }
        #endregion                                                                                                              // Driver Methods
        #region Initialization Methods
        /// <summary>
        /// Handles the initialization action.
        /// </summary>
        /// <remarks>
        /// This method must be called by the device driver after all of the
        /// registered initialization methods.
        /// </remarks>
        public void handleInitialization()
        {
            try
            {
                this.onConsole?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51339728));  // Provide console information
            }
            catch (Exception e)
            {
                this.onException?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51339728), e);     // report the exception if one is available
            }
        }
        #endregion                                                                                                           // Initialization Methods
        #region Device Extension Methods
        /// <summary>
        /// Enables the disable UI based.
        /// </summary>
        /// <param name="state">if set to <c>true</c> [State].</param>
        public void enableDisableUI(bool state)
        {
            this.onConsole?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51339727));          // Provide console information
            var ui = state ? uiEnabled() : this.uiDisabled();           // Create the title user interface
            var subpageRefList = state ? string.Empty : p.ez(51346983);                                 // Set the subpage list value to use
            var subLabel = state ? this.getButton().Value.text : p.ez(51346944);              // Set the sublabel list text value
            var label = state ? this.getButton().Value.text : p.ez(51346944);                   // Set the label list text value
            using (getOwner().Base.PropertyChangeTracker.StartBatchedUpdate())                                                                          // Using the batchedUpdate
            {                                                                                                                                           // Begin Using
                ((SOLNOTECProperty<string>)getOwner().Properties[p.ez(51347056)]).Value = ui;                                                              // Set the state driven enabled elements
                ((SOLNOTECProperty<string>)getOwner().Properties[p.ez(51347055)]).Value = subpageRefList;                                             // Set the state driven subpage header elements
                ((SOLNOTECProperty<string>)getOwner().Properties[p.ez(51347037)]).Value = subLabel;                                                                          // Set the state driven sublabel
                ((SOLNOTECProperty<string>)getOwner().Properties[p.ez(51347020)]).Value = label;                                                                         // Set the state driven label
            }                                                                                                                                           // Using the batchedUpdate
            this.onConsole?.Invoke(p.ez(51347130) + ui + p.ez(51347112));   // Provide console information
        }

        /// <summary>
        /// Builds the user interface shown when the control is enabled.
        /// </summary>
        private string uiEnabled()
        {
            this.onConsole?.Invoke(string.Format(p.ez(51347091),                                                 // Provide console information
                p.ez(51339427),
                getDevice().Name,
                getSettings().hasHome,
                getSettings().hasRoom,
                getSettings().hasClick,
                getSettings().hasTileOnly,
                getSettings().hasPin));
            return CPLLCSDKUIX.uiHeader(getSettings().hasHome, getSettings().hasRoom, getSettings().hasClick, getSettings().hasTileOnly, getSettings().hasPin)  // Add the header
                   + CPLLCSDKUIX.uiPageBegin(p.ez(51347177))                                                                           // Add the subpage start
                   + CPLLCSDKUIX.uiControlGroupBegin(p.ez(51347158))                                                                      // Add the control group start
                   + this.getButton()?.createUI(15)                                                                                                 // Add the button
                   + CPLLCSDKUIX.uiControlGroupEnd()                                                                                                           // Add the control group end
                   + CPLLCSDKUIX.uiPageEnd()                                                                                                               // Add the subpage end
                   + CPLLCSDKUIX.uiFooter();                                                                                                               // Add the footer;
        }        /// <summary>
        /// Builds the user interface shown when the control is disabled.
        /// </summary>
        private string uiDisabled()
        {
            this.onConsole?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51347143));         // Provide console information
            return CPLLCSDKUIX.uiHeader(getSettings().hasHome, getSettings().hasRoom)                                                   // Add the header
                   + CPLLCSDKUIX.uiPageBegin(p.ez(51347177))                                                                           // Add the subpage start
                   + CPLLCSDKUIX.uiPageEnd()                                                                                                               // Add the subpage end
                   + CPLLCSDKUIX.uiFooter();                                                                                                               // Add the footer;
        }        /// <summary>
                 /// Updates the user interface.
                 /// </summary>
        public void update()
        {
            try
            {
                this.onConsole?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51347257));          // Provide console information
                this.updateUI();                             // Update the user interface
            }
            catch (Exception e)
            {
                this.onException?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51347257), e);     // report the exception if one is available
            }
        }

        /// <summary>
        /// Initializes the user interface.
        /// </summary>
        public void updateUIInitialize()
        {
            using (getOwner().Base.PropertyChangeTracker.StartBatchedUpdate())                                                                          // Using the batchedUpdate
            {                                                                                                                                           // Begin Using
                ((SOLNOTECProperty<string>)getOwner().Properties[p.ez(51347238)]).Value = getSettings().iconClose;                                                            // Set the close icon
                ((SOLNOTECProperty<string>)getOwner().Properties[p.ez(51347223)]).Value = getSettings().coverType;                                                            // Set the cover type

                this.getEnableDisable()?.initializeUI();                                                                                                     // Initialize the enable/disable ui
                this.getButton()?.initializeUI();                                                                                                             // Initialize the button ui
            }                                                                                                                                           // Using the batchedUpdate
            getOwner().isInitialized = true;
        }

        /// <summary>
        /// Updates the ui.
        /// </summary>
        public void updateUI()
        {
            try
            {
                this.onConsole?.Invoke(string.Format(p.ez(51347207),                                        // Provide console information
                    p.ez(51339427),
                    getDevice().Name,
                    getOwner().Base._hasError,
                    getOwner().initializing,
                    getOwner().isLicensed,
                    getOwner().isEnabled,
                    getDevice().isOn));
                if (getOwner().Base._hasError || getOwner().initializing || !getOwner().isLicensed)
                {                                                                // Check if there is an error, the unit is still initializing or it is not licensed
                    return;                                                                                         // Dont handle updates
                }                                                                                                   // Check if there is an error, the unit is still initializing or it is not licensed
                if (!getOwner().isInitialized)
                {                                                                                            // Check if the user interface is initialized
                    this.updateUIInitialize();          // Initialized the user interface
                }                                                                                                   // Check if the user interface is initialized
                this.onConsole?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51347266) + getSettings().uiCloseFeedback + p.ez(51332203) + getSettings().uiOpenFeedback); // Provide console information
                using (getOwner().Base.PropertyChangeTracker.StartBatchedUpdate())                                                                          // Using the batchedUpdate
                {                                                                                                                                           // Begin using
                    this.getButton()?.updateUI(true, true);      // Update the button ui
                }                                                                                                                                           // Using the batchedUpdate
            }
            catch (Exception e)
            {
                this.onException?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51347380), e);     // report the exception if one is available
            }
        }

        /// <summary>
        /// Called when [enable disable changed].
        /// </summary>
        /// <param name="b">if set to <c>true</c> [b].</param>
        private void onEnableDisableChanged(bool b)
        {
            this.onConsole?.Invoke(string.Format(p.ez(51347367), p.ez(51339427), getDevice().Name, b));       // Provide console information
            this.enableDisableUI(b);                          // Update the user interface based on the enableDisable extension
        }

        /// <summary>
        /// Called when the button is pressed
        /// </summary>
        private void buttonPressed()
        {
            this.onConsole?.Invoke(string.Format(p.ez(51339696),                                        // Provide console information
                p.ez(51339427),
                getDevice().Name,
                getSettings().isDevice));
            if (!getSettings().isDevice)
            {                                                                                                   // Check if there is a device to control
                return;                                                                                         // Nothing to send
            }                                                                                                   // Check if there is a device to control
            try
            {
                getDevice().setPress();                                                                         // Press the device
                getDevice().setRelease();                                                                       // Release the device
            }
            catch (Exception e)
            {
                this.onException?.Invoke(p.ez(51339385) + getDevice().Name + p.ez(51339665), e);     // report the exception if one is available
            }
        }
        #endregion                                                                                         // Device Extension Methods
        #endregion                                                                                         // ICPLLCDevice Members
    }
}

/*
 * Keeps a fixed-size list of configurable event texts for a device extension. It exposes one
 * platform event per non-empty text, raises those events by number, and tracks the most recently
 * raised one for display. establishAttributes declares the texts as configuration items,
 * RetrieveAttributes reads them into the events array, and establishEvents turns them into events,
 * so it only sees texts already loaded. trigger records the raised event's formatted text in Last,
 * saves it under "LastEvent" and pushes it to the display properties through updateLast. An
 * optional enable/disable control switches the published UI between enabled and disabled markup.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;

using SOLNOTEC.Support;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;


namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Defines the <see cref="CPLLCSDKDeviceEventList"/>.
    /// </summary>
    public class CPLLCSDKDeviceEventList : ICPLLCDevice,  ICPLLCDeviceExtension , IDisposable
    {
        #region Constants

        /// <summary>
        /// Defines the cMaximum.
        /// </summary>
        public const int cMaximum = 20;

        #endregion

        #region Variables

        /// <summary>
        /// The console method.
        /// </summary>
        private Action<string> consoleMethod;

        /// <summary>
        /// Defines the onException.
        /// </summary>
        public Action<string, Exception> onException;

        /// <summary>
        /// Defines the addAttributes.
        /// </summary>
        public Action addAttributes;

        /// <summary>
        /// Defines the onEventRaised.
        /// </summary>
        public Action<int, string> onEventRaised;

        /// <summary>
        /// Defines the _number.
        /// </summary>
        private int _number;

        /// <summary>
        /// Defines the _host.
        /// </summary>
        private SOLNOTECBaseDevice _host;

        /// <summary>
        /// Defines the _owner.
        /// </summary>
        private ICPLLCOwner _owner;

        /// <summary>
        /// Defines the _settings.
        /// </summary>
        private CPLLCSDKDeviceSettings _settings;

        /// <summary>
        /// Defines the _last_event.
        /// </summary>
        private string _last_event   = string.Empty;

        /// <summary>
        /// Defines the _event_uis.
        /// </summary>
        private CPLLCSDKExtensionUIScreen _event_uis;

        /// <summary>
        /// Defines the _settings_enabledisable.
        /// </summary>
        private CPLLCSDKExtensionUIEnableDisable _settings_enabledisable;

        /// <summary>
        /// Defines the _last_ui.
        /// </summary>
        private string _last_ui      = string.Empty;

        /// <summary>
        /// Defines the _events.
        /// </summary>
        private string[] _events;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CPLLCSDKDeviceEventList"/> class.
        /// </summary>
        /// <param name="owner"> The owner. </param>
        /// <param name="device"> The device. </param>
        /// <param name="number"> The number. </param>
        public CPLLCSDKDeviceEventList( ICPLLCOwner owner, SOLNOTECBaseDevice device, int number = cMaximum )
        {
            try
            {
                onException = owner.Base.onException; // reported through the owner until the caller sets its handler
                _host = device;
                _owner = owner;
                _settings = owner.Settings;

                // Clamps the count to 1..99 so every key built by eventKey keeps its two-digit
                // form; for example 150 becomes 99, 0 becomes 1, and the default gives 20.
                _number = Math.Max( 1, Math.Min( 99, number ) );

                // Slot i-1 holds the text for event number i; entries stay null until
                // RetrieveAttributes fills them.
                _events = new string[ Number ];

                // The enable/disable control exists only when the settings ask for it; every later
                // use goes through a null check, and without it the UI is treated as always
                // enabled.
                if ( settings.hasEnableDisable )
                {
                    _settings_enabledisable = new CPLLCSDKExtensionUIEnableDisable( owner, @"Enable/Disable", 0 );
                }

                _event_uis = new CPLLCSDKExtensionUIScreen( owner, host, settings, 10 );
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"CPLLCSDKDeviceEventList( {host?.Name} ) CPLLCSDKDeviceEventList( Constuctor ) Unknown Fault", e );
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the console method.
        /// </summary>
        public Action<string> onConsole
        {
            // Returns the handler only while the owner reports testing; with no owner the
            // null-coalescing default counts as testing, so output still goes through.
            get => ( owner?.isTesting ?? true ) ? consoleMethod : null;
            set { consoleMethod = value; }
        }

        /// <summary>
        /// Gets the Number.
        /// </summary>
        public int Number
        {
            get => _number;
        }

        /// <summary>
        /// Gets the Last.
        /// </summary>
        public string Last
        {
            // Holds the formatted text of the last raised event, for example "Event 03
            // (Doorbell)", or empty before any; only RetrieveAttributes and trigger change it.
            get => _last_event;
        }

        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        internal SOLNOTECBaseDevice host { get => _host; set { _host = value; } }

        /// <summary>
        /// Gets or sets the owner.
        /// </summary>
        internal ICPLLCOwner owner { get => _owner; set { _owner = value; } }

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        internal CPLLCSDKDeviceSettings settings { get => _settings; set { _settings = value; } }


        /// <summary>
        /// Gets the event_uis.
        /// </summary>
        private CPLLCSDKExtensionUIScreen event_uis { get => _event_uis; set { _event_uis = value; } }

        /// <summary>
        /// Gets the settings_enabledisable.
        /// </summary>
        private CPLLCSDKExtensionUIEnableDisable settings_enabledisable  { get => _settings_enabledisable; set { _settings_enabledisable = value; } }


        /// <summary>
        /// Gets the last_ui.
        /// </summary>
        private string last_ui  { get => _last_ui; set { _last_ui = value; } }

        /// <summary>
        /// Gets the events.
        /// </summary>
        private string[] events { get => _events; set { _events = value; } }

        #endregion

        #region COMMONLY USED METHODS

        /// <summary>
        /// The Dispose.
        /// </summary>
        public void Dispose()
        {
            // Releases the two UI helpers; the enable/disable helper may be absent, hence the null
            // check.
            settings_enabledisable?.Dispose();

            event_uis?.Dispose();
        }
        #endregion

        #region LINKING

        /// <summary>
        /// The Link.
        /// </summary>
        public void Link()
        {
            try
            {
                onConsole?.Invoke( $"Extensions {host.Name} Link( Testing = {settings.isTesting} )" );

                if ( settings_enabledisable != null )
                {
                    // Children receive the raw console handler rather than onConsole, so they get
                    // it whatever the testing state; the exception handler is added to theirs.
                    settings_enabledisable.onConsole    = consoleMethod;
                    settings_enabledisable.onException += onException;

                    // From here on, changes of the enable/disable value redraw the UI through
                    // Settings_onValueChanged.
                    settings_enabledisable.onValueChanged += Settings_onValueChanged;
                }
                else
                {
                    // Without the control the UI is published once in its enabled form.
                    enableDisableUI( true );
                }

                event_uis.onConsole    = consoleMethod;
                event_uis.onException += onException;

                // Initialization runs before updateUI, so updateUI, which only initializes while
                // isInitialized is false, finds it already set and does no more.
                updateUIInitialize();

                updateUI();
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"Extensions {host?.Name} Link() Unknown Fault", e );
            }
        }
        #endregion

        #region LICENSING

        /// <summary>
        /// The licenseStateChanged.
        /// </summary>
        /// <param name="state"> The <see cref="bool"/>. </param>
        public void licenseStateChanged( bool state )
        {
            // Casts the stored property to SOLNOTECProperty<bool>, so establishProperties must
            // have created "LicenseState" before this runs.
            onConsole?.Invoke( $"Extensions {host.Name} licenseStateChanged( state = {state} )" );

            ( ( SOLNOTECProperty<bool> ) owner.Properties[ "LicenseState" ] ).Value = state;
        }

        #endregion

        #region ATTRIBUTES

        /// <summary>
        /// The configuration key and event id of the event at <paramref name="index"/>.
        /// </summary>
        /// <param name="index"> The index. </param>
        /// <returns> The <see cref="string"/>. </returns>
        private static string eventKey( int index ) => $"EventList{index:00}";


        /// <summary>
        /// The establishAttributes.
        /// </summary>
        /// <param name="func"> The <see cref="DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc"/>. </param>
        public void establishAttributes( DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func )
        {
            try
            {
                onConsole?.Invoke( $"Extensions {host.Name} establishAttributes( Testing = {owner.isTesting}, Number = {Number} )" );

                // Configuration items are added only between beginExtension and endExtension, and
                // endExtension is passed the caller's apply function at the end.
                owner.beginExtension( true, false );

                event_uis.establishAttributes();

                // The icon text item defaults to settings.iconClose; RetrieveAttributes falls back
                // to the same value when it is blank.
                owner.Configuration.addString    ( "LastText",    "Last Event",  $"The last event that was raised.",                                         settings.iconClose, false, false );

                // One text item per slot, keyed EventList01 up to the slot count; for Number 20
                // the last key is EventList20.
                for ( int i = 1; i <= Number; i++ )
                {
                    owner.Configuration.addString( eventKey( i ), $"Event {i:00}", $"Event for {i:00} Name = {i:00} Text = {i:00}" + @" Event text", string.Empty, false, false );
                }

                // LastEvent is a saved value rather than a shown item; trigger writes it and
                // RetrieveAttributes reads it back.
                owner.Configuration.addSaved<string>( "LastEvent", string.Empty );

                settings_enabledisable?.establishAttributes();

                // Lets the caller add its own items before the bracket is closed.
                addAttributes?.Invoke();

                owner.endExtension( func );
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"CPLLCSDKDeviceEventList( {host.Name} ) establishAttributes() Unknown Fault", e );
            }
        }


        /// <summary>
        /// The RetrieveAttributes.
        /// </summary>
        public void RetrieveAttributes()
        {
            onConsole?.Invoke( $"Device {host.Name} RetrieveAttributes()" );

            event_uis?.retrieveAttributes();

            last_ui = owner.Configuration.getString( "LastText" );

            if ( string.IsNullOrWhiteSpace( last_ui ) )
            {
                last_ui = settings.iconClose;
            }

            for ( int i = 1; i <= Number; i++ )
            {
                // Texts are trimmed and a missing value becomes empty, so a blank or
                // whitespace-only entry leaves that slot without an event in establishEvents.
                events[ i - 1 ] = (owner.Configuration.getString(eventKey(i)) ?? string.Empty).Trim();
            }

            _last_event = owner.Configuration.getSaved<string>( "LastEvent", string.Empty ) ?? string.Empty;

            settings_enabledisable?.retrieveAttributes();

            // The UI state follows the stored enable/disable value, or is enabled when there is no
            // such control.
            if ( settings_enabledisable != null )
            {
                enableDisableUI( settings_enabledisable.State );
            }
            else
            {
                enableDisableUI( true );
            }
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// The establishProperties.
        /// </summary>
        public void establishProperties()
        {
            try
            {
                onConsole?.Invoke( $"Extension {host.Name} establishProperties()" );

                owner.Base.establishPropertiesUI();

                owner.Base.establishPropertiesMain();

                // Created with Value true; licenseStateChanged later overwrites it through a cast,
                // so it must stay this type.
                owner.Properties[ "LicenseState" ] = new SOLNOTECProperty<bool>( owner, "LicenseState", state: false, alive: true ) { Value = true };

                settings_enabledisable?.establishProperties();
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"Extension {host.Name} establishProperties() Unknown Fault", e );
            }
        }
        #endregion

        #region ACTIONS

        /// <summary>
        /// The establishActions.
        /// </summary>
        public void establishActions()
        {
            onConsole?.Invoke( $"Extension {host.Name} establishActions()" );

            settings_enabledisable?.establishActions();

            // Subscribes to the "Invoke" UI action; the handler below only writes to the console.
            SOLNOTECAction.UI( owner, "Invoke" ).onExecuted += CPLLCSDKDeviceEventList_onAction;
        }
        #endregion

        #region EVENTS

        /// <summary>
        /// The establishEvents.
        /// </summary>
        public void establishEvents()
        {
            try
            {
                onConsole?.Invoke( $"Extension {host.Name} establishEvents()" );

                settings_enabledisable?.establishEvents();

                // Support Chosen
                for ( int i = 1; i <= Number; i++ )
                {
                    string name = eventKey( i );

                    // Each slot's event is removed first, so a slot whose text was cleared loses
                    // its event and a kept one is rebuilt with the current text.
                    SOLNOTECEvent.Remove( owner, name );

                    if ( !string.IsNullOrEmpty( events[ i - 1 ] ) )
                    {
                        // The event is named by its key and described by eventFormat; slot 3 with
                        // text "Doorbell" gives "Event 03 (Doorbell)".
                        owner.Events[ name ] = new SOLNOTECEvent( owner, name, eventFormat( i ), alive: true );
                    }
                }
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"Extension {host.Name} establishEvents() Unknown Fault", e );
            }
        }

        /// <summary>
        /// The eventFormat.
        /// </summary>
        /// <param name="index"> The index. </param>
        /// <returns> The <see cref="string"/>. </returns>
        private string eventFormat( int index )
        {
            // Reads events[index - 1], so callers pass a 1-based index within 1..Number.
            return $"Event {index:00} ({events[ index - 1 ]})";
        }

        #endregion

        #region TRIGGERS

        /// <summary>
        /// The trigger.
        /// </summary>
        /// <param name="index"> The index. </param>
        /// <returns> The <see cref="bool"/>. </returns>
        public bool trigger( int index )
        {
            onConsole?.Invoke( $"Extension {host.Name} trigger( index = {index}, isLicensed = {owner.isLicensed}, isEnabled = {owner.isEnabled} )" );

            try
            {
                // Indices are 1-based; for Number 20, both 0 and 21 are refused.
                if ( ( index < 1 ) || ( index > Number ) )
                {
                    return false;
                }

                // Nothing fires unless the owner is both licensed and enabled.
                if ( !owner.isLicensed || !owner.isEnabled )
                {
                    return false;
                }

                string name = eventKey( index );

                // A slot with empty text has no event after establishEvents, so it is refused here
                // too.
                if ( !owner.Events.ContainsKey( name ) )
                {
                    return false;
                }

                // The event fires before the last-event state changes; if Trigger throws, Last
                // keeps its previous value and false is returned.
                owner.Events[ name ].Trigger();

                _last_event = eventFormat( index );

                // Persisting under LastEvent lets RetrieveAttributes restore it later; updateLast
                // then shows it.
                owner.Configuration.storeSaved<string>( "LastEvent", Last, null );

                updateLast();

                // Subscribers receive the 1-based index and the trimmed raw text, not the
                // formatted one.
                onEventRaised?.Invoke( index, events[ index - 1 ] );

                return true;
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"Extension {host.Name} trigger() Unknown Fault", e );
            }

            return false;
        }

        /// <summary>
        /// The trigger.
        /// </summary>
        /// <param name="events"> The events. </param>
        /// <returns> The <see cref="int"/>. </returns>
        public int trigger( string events )
        {
            onConsole?.Invoke( $"Extension {host.Name} trigger( events = \"{events}\" )" );

            int count = 0;

            // Parsing belongs to SOLNOTECString.toEvents; a null result counts as an empty list,
            // giving 0.
            List<int> list = SOLNOTECString.toEvents( events ) ?? new List<int>();

            foreach ( int e in list )
            {
                // Each number passes the checks of trigger(int) on its own, so a repeated number
                // fires and counts again and a refused one is skipped; with only slot 1 set, the
                // list [1, 5] returns 1.
                if ( trigger( e ) )
                {
                    count++;
                }
            }

            return count;
        }
        #endregion

        #region INITIALIZATION

        /// <summary>
        /// The handleInitialization.
        /// </summary>
        public void handleInitialization()
        {
            try
            {
                onConsole?.Invoke( $"Extension {host.Name} handleInitialization()" );

                // Publishes the restored last event, or the title, to the display properties.
                updateLast();
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"Extension {host.Name} handleInitialization() Unknown Fault", e );
            }
        }

        #endregion

        #region UPDATE

        /// <summary>
        /// The updateLast.
        /// </summary>
        private void updateLast()
        {
            // Before any event has been raised, the title from settings is shown instead.
            string last = string.IsNullOrEmpty( Last ) ? settings.uiTitle : Last;

            onConsole?.Invoke( $"Extension {host.Name} updateLast() LastText = {last_ui} Last = {last}" );

            // The four values are set in one batched update; each property is cast to
            // SOLNOTECProperty<string>, so every key must already hold one.
            using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                ((SOLNOTECProperty<string>) owner.Properties[ "LastIcon" ]).Value = last_ui;
                ((SOLNOTECProperty<string>) owner.Properties[ "Last"     ]).Value = last;
                ((SOLNOTECProperty<string>) owner.Properties[ "LastUI"   ]).Value = last;
                ((SOLNOTECProperty<string>) owner.Properties[ "UITitle"  ]).Value = settings.uiTitle;
            }
        }

        /// <summary>
        /// The enableDisableUI.
        /// </summary>
        /// <param name="state"> The <see cref="bool"/>. </param>
        public void enableDisableUI( bool state )
        {
            onConsole?.Invoke( $"Extension {host.Name} enableDisableUI( state = {state} )" );

            // The enabled and disabled states differ in markup, icon and the Last text; when
            // disabled, Last and LastUI carry a coloured bar in place of the last event.
            string ui   = state ? uiEnabled() : uiDisabled();
            string icon = state ? string.Empty           : @"/Images/Icons/close_24.png";
            string last = state ? string.Empty           : @"<div style='background-color:#ca4141; position:absolute; left:0; top:0; height:10px; width:100%'></div>";

            using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                ((SOLNOTECProperty<string>) owner.Properties[ "UI"     ]).Value = ui;
                ((SOLNOTECProperty<string>) owner.Properties[ "Icon"   ]).Value = icon;
                ((SOLNOTECProperty<string>) owner.Properties[ "Last"   ]).Value = last;
                ((SOLNOTECProperty<string>) owner.Properties[ "LastUI" ]).Value = last;
            }

            // Be sure the first pass actually sets the UI...
            if ( state )
            {
                // updateLast then replaces the empty Last and LastUI values with the last event or
                // the title.
                updateLast();
            }
        }

        /// <summary>
        /// The uiEnabled.
        /// </summary>
        /// <returns> The <see cref="string"/>. </returns>
        private string uiEnabled()
        {
            onConsole?.Invoke( $"Extension {host.Name} uiEnabled(hasHome={settings.hasHome},hasRoom={settings.hasRoom})" );

            // Differs from uiDisabled only in the three extra arguments passed to uiHeader; the
            // page body is empty in both.
            string html = CPLLCSDKUIX.uiHeader( settings.hasHome, settings.hasRoom, true, true, false );

            html += CPLLCSDKUIX.uiPageBegin( "main", true );

            html += CPLLCSDKUIX.uiPageEnd();

            html += CPLLCSDKUIX.uiFooter( string.Empty );

            return html;
        }


        /// <summary>
        /// The uiDisabled.
        /// </summary>
        /// <returns> The <see cref="string"/>. </returns>
        private string uiDisabled()
        {
            onConsole?.Invoke( $"Extension {host.Name} uiDisabled()" );

            // Leaves the header's remaining flags at their defaults.
            string html = CPLLCSDKUIX.uiHeader( settings.hasHome, settings.hasRoom );

            html += CPLLCSDKUIX.uiPageBegin( "main", true );

            html += CPLLCSDKUIX.uiPageEnd();

            html += CPLLCSDKUIX.uiFooter( string.Empty );

            return html;
        }

        /// <summary>
        /// The update.
        /// </summary>
        public void update()
        {
            onConsole?.Invoke( $"Extension {host.Name} Update() Called" );

            // This only initializes the UI once; see updateUI.
            updateUI();
        }

        /// <summary>
        /// The updateUIInitialize.
        /// </summary>
        public void updateUIInitialize()
        {
            onConsole?.Invoke( $"Extension {host.Name} updateUIInitialize() UITitle = {settings.uiTitle}" );

            using (owner.Base.PropertyChangeTracker.StartBatchedUpdate(false))
            {
                ((SOLNOTECProperty<string>) owner.Properties[ "UITitle" ]).Value = settings.uiTitle;

                // Runs inside the same batch, so the title and the control's initial state are
                // published together.
                settings_enabledisable?.initializeUI();
            }

            updateLast();

            // Marks initialization done, which makes later updateUI calls return without
            // redrawing.
            owner.isInitialized = true;
        }


        /// <summary>
        /// The updateUI.
        /// </summary>
        public void updateUI()
        {
            onConsole?.Invoke( $"Extension {host.Name} updateUI() _hasError = {owner.Base._hasError} initializing = {owner.initializing} isLicensed {owner.isLicensed} isEnable = {owner.isEnabled} " );

            // No UI work happens while the base reports an error, the owner is initializing or
            // unlicensed; isEnabled is logged but not checked.
            if ( ( owner.Base._hasError == true ) || ( owner.initializing ) || ( owner.isLicensed == false ) )
            {
                return;
            }

            if ( !owner.isInitialized )
            {
                updateUIInitialize();
            }
        }

        #endregion

        #region EVENT & ACTION Handlers
        private void Settings_onValueChanged( bool value )
        {
            onConsole?.Invoke( $"Extension {host.Name} Settings_onValueChanged( state = {value} )" );

            // False switches to the disabled markup and bar; true republishes the enabled UI and
            // the last event.
            enableDisableUI( value );
        }

        /// <summary>
        /// The CPLLCSDKDeviceEventList_onAction.
        /// </summary>
        /// <param name="action"> The action. </param>
        /// <param name="values"> The values. </param>
        private void CPLLCSDKDeviceEventList_onAction   ( string action, IDictionary<string, DriverEntityValue> values )  
        {
            // Only logs; the Invoke action changes no state here.
            onConsole?.Invoke( $"Extension {host.Name} CPLLCSDKDeviceEventList_onAction()" );
        }

        #endregion

    }
}

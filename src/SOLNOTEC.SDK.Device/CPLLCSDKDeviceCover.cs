/*
 * Adapts a cover device (shade, curtain, door, gate and so on) to the owner entity by registering
 * its properties, UI actions and events, then keeping them in step with the device. The establish*
 * methods fill the owner's Properties and Events dictionaries that Set, Update and
 * licenseStateChanged later cast by name, so those must run first. UI actions go through Set,
 * which commands the device or simulates the move with the device flags and an optional transition
 * timer. Update maps isMoving and isOn (true means closed) to CoverState and fires each matching
 * event once per change of state, using the code stored in last.
 */
using System;
using System.Collections.Generic;

using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;

using SOLNOTEC.Support;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Defines the <see cref="CPLLCSDKDeviceCover"/>.
    /// </summary>
    public class CPLLCSDKDeviceCover : ICPLLCDevice
    {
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
        /// Defines the onStateChanged.
        /// </summary>
        public Action<bool> onStateChanged;

        /// <summary>
        /// Defines the onMoving.
        /// </summary>
        public Action<bool> onMoving;

        /// <summary>
        /// Defines the _device.
        /// </summary>
        private SOLNOTECCoverDevice _device;

        /// <summary>
        /// Defines the _owner.
        /// </summary>
        private ICPLLCOwner _owner;

        /// <summary>
        /// Defines the _settings.
        /// </summary>
        private CPLLCSDKDeviceSettings _settings;

        /// <summary>
        /// Defines the _transition.
        /// </summary>
        private SOLNOTECTimer _transition = null;

        /// <summary>
        /// Defines the _last.
        /// </summary>
        private int _last = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CPLLCSDKDeviceCover"/> class.
        /// </summary>
        /// <param name="owner"> The owner. </param>
        /// <param name="device"> The device. </param>
        public CPLLCSDKDeviceCover( ICPLLCOwner owner, SOLNOTECCoverDevice device )
        {
            // settings is the object taken from the owner, so the writes below change the owner's
            // own settings.
            _device = device;
            _owner = owner;
            _settings = owner.Settings;

            settings.hasUi = false;

            // The label chosen here prefixes every event name built in SOLNOTECEvent_ReInit, e.g.
            // garagedoor gives "Garage Door Open".
            switch ( device.Category )
            {
                case SOLNOTECCoverCat.unknown    : settings.coverType = @"Cover";       break;
                case SOLNOTECCoverCat.shade      : settings.coverType = @"Shade";       break;
                case SOLNOTECCoverCat.curtain    : settings.coverType = @"Curtain";     break;
                case SOLNOTECCoverCat.garagedoor : settings.coverType = @"Garage Door"; break;
                case SOLNOTECCoverCat.door       : settings.coverType = @"Door";        break;
                case SOLNOTECCoverCat.gate       : settings.coverType = @"Gate";        break;
                default                       : settings.coverType = @"Gate";        break; // Everything else as a FALLBACK
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the console method.
        /// </summary>
        public Action<string> onConsole
        {
            // Returns the logger only while the owner is testing, or when there is no owner;
            // otherwise it returns null and every onConsole?.Invoke call becomes a no-op.
            get => ( owner?.isTesting ?? true ) ? consoleMethod : null;
            set { consoleMethod = value; }
        }

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        internal SOLNOTECCoverDevice device { get => _device; set { _device = value; } }

        /// <summary>
        /// Gets or sets the owner.
        /// </summary>
        internal ICPLLCOwner owner { get => _owner; set { _owner = value; } }

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        internal CPLLCSDKDeviceSettings settings { get => _settings; set { _settings = value; } }

        /// <summary>
        /// Gets the transition.
        /// </summary>
        private SOLNOTECTimer transition   { get => _transition; set { _transition   = value; } }

        /// <summary>
        /// Gets the last.
        /// </summary>
        private int last                { get => _last;       set { _last         = value; } }

        #endregion


        #region COMMONLY USED METHODS

        /// <summary>
        /// The Link.
        /// </summary>
        public void Link()
        {
            onConsole?.Invoke( $"COVER: {device.Name} Link Called" );

            try
            {
                // This is the required call that kicks the System to report back to us 
                // about the attribute definitions and events that it finds...
                owner.Entity.RaiseDefinitionChangedEvent();

                // Pushes the current device state into the properties before polling starts, so
                // the entity does not wait for the first poll.
                Update();

                // Start Update Timer
                owner.startPolling();
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"COVER: {device.Name} handleLinkExtension() Unknown Fault", e );
            }
        }

        /// <summary>
        /// The licenseStateChanged.
        /// </summary>
        /// <param name="state"> The <see cref="bool"/>. </param>
        public void licenseStateChanged( bool state ) => ( ( SOLNOTECProperty<bool> ) owner.Properties[ "LicenseState" ] ).Value = state;


        /// <summary>
        /// The RetrieveAttributes.
        /// </summary>
        public void RetrieveAttributes()
        {
            // No User Attributes
        }

        /// <summary>
        /// The Dispose.
        /// </summary>
        public void Dispose()
        {
            // Stops any pending transition timer so its callback cannot call Update after
            // disposal.
            transition?.Dispose();

            // Stop Update Timer
            owner.stopPolling();
        }

        #endregion

        #region ATTRIBUTES

        /// <summary>
        /// The establishAttributes.
        /// </summary>
        /// <param name="func"> The <see cref="DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc"/>. </param>
        public void establishAttributes( DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func )
        {
            try
            {
                onConsole?.Invoke( $"COVER: {device.Name} establishAttributes( Testing = {owner.isTesting}, Model = {device.Model} [{device.ID}], owner = {owner} )" );

                // beginExtension must come before the steps and prompts are added, and
                // endExtension closes the configuration with func; the order here is required.
                owner.beginExtension( false, true );

                owner.Configuration.addStep( $"Specific Attributes" );

                // Cover Specific Attributes
                owner.standardPromptsExtension();

                // WRAP UP - Always Needed
                owner.endExtension( func );
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"COVER: {device.Name} establishAttributes() Unknown Fault", e );
            }
        }

        /// <summary>
        /// The cover_entryError.
        /// </summary>
        /// <returns> The <see cref="EntryError?"/>. </returns>
        private EntryError? cover_entryError()
        {
            // Any entry error not listed, including a no-error value, maps to null, so Update
            // clears CoverError.
            switch ( device.entryError )
            {
                case SOLNOTECEntryError.jammed        : return EntryError.Jammed;
                case SOLNOTECEntryError.objectInPath  : return EntryError.ObjectInPath;
                case SOLNOTECEntryError.manuallyStopped : return EntryError.ManuallyStopped;
                case SOLNOTECEntryError.unknown   : return EntryError.Unknown;
                default                            : return null;
            }
        }

        #endregion


        #region PROPERTIES

        /// <summary>
        /// The establishProperties.
        /// </summary>
        public void establishProperties()
        {
            onConsole?.Invoke( $"COVER: {device.Name} establishProperties( owner = {owner} )" );

            // LicenseState is later written with device availability in Update and read by Set as
            // a gate, so it starts false until the first Update.
            owner.Properties[ "LicenseState" ] = new SOLNOTECProperty<bool>( owner, "LicenseState", state: false, alive: true );

            owner.Properties[ "Level"        ] = new SOLNOTECProperty<bool>( owner, "Level", state: false, alive: true ) { Value = true };

            owner.Properties[ "CoverState" ] = new SOLNOTECProperty<EntryState?>( owner, "CoverState", state: false, alive: true );
            owner.Properties[ "CoverError" ] = new SOLNOTECProperty<EntryError?>( owner, "CoverError", state: false, alive: true );
            
            // The allowed states are computed once here, so hasTransition and hasMultiState must
            // already hold their final values before establishProperties runs.
            owner.Properties[ "CoverStateValues" ] = new SOLNOTECProperty<ICollection<EntryState>>( owner, "CoverStateValues", state: false, alive: true ) { Value = propCoverStateValues() };

        }


        /// <summary>
        /// The propCoverStateValues.
        /// </summary>
        /// <returns> The <see cref="ICollection{EntryState}"/>. </returns>
        private ICollection<EntryState> propCoverStateValues()
        {
            onConsole?.Invoke( $"COVER: {device.Name} propCoverStateValues() hasTransition={device.hasTransition} hasMultiState={settings.hasMultiState}" );

            // With neither a transition nor multi-state, only Closed and Open are offered; with
            // either flag, Opening and Closing are added, giving four values.
            var values = new List<EntryState> { EntryState.Closed, EntryState.Open };

            if ( device.hasTransition || settings.hasMultiState )
            {
                values.Add( EntryState.Opening );
                values.Add( EntryState.Closing );
            }

            return values;
        }
        #endregion


        #region ACTIONS

        /// <summary>
        /// The establishActions.
        /// </summary>
        public void establishActions()
        {
            onConsole?.Invoke( $"COVER: {device.Name} establishActions( owner = {owner} )" );

            settings.textOpen    = @"[Shade|Curtain|Window] is opening";
            settings.textClose   = @"[Shade|Curtain|Window] is closing";


            // All three actions end in Set, where true means close and false means open.
            SOLNOTECAction.UI( owner, "Services.Open" ).onExecuted  += SOLNOTECAction_UI_open;
            SOLNOTECAction.UI( owner, "Services.Close"   ).onExecuted  += SOLNOTECAction_UI_close;
            SOLNOTECAction.UI( owner, "Services.Toggle"  ).onExecuted  += SOLNOTECAction_UI_toggle;
        }


        /// <summary>
        /// The Set.
        /// </summary>
        /// <param name="state"> The state. </param>
        private void Set( bool state )
        {
            onConsole?.Invoke( $"COVER: {device.Name}.Set( isOn = {device.isOn}, isMoving = {device.isMoving}, state = {state}, isLicensed = {owner.isLicensed} )" );

            // Ignores the command unless both the LicenseState property and the owner report true;
            // the property mirrors device.isAvailable after each Update.
            if ( !( ( SOLNOTECProperty<bool> ) owner.Properties[ "LicenseState" ] ).Value || !owner.isLicensed )
            {
                return;
            }

            // For a real device the command goes to the hardware first; with multi-state or
            // feedback-only the method stops here and leaves the state to device feedback read by
            // Update.
            if ( settings.isDevice )
            {
                if ( state )
                {
                    device.setClose();
                }
                else
                {
                    device.setOpen();
                }

                if ( settings.hasMultiState || settings.useOnlyFeedback )
                {
                    return;
                }
            }

            // Otherwise the state is simulated locally: isOn records the target (true closed),
            // SetTransition marks the move, and Update publishes it.
            device.isOn = state;

            SetTransition( state );

            Update();
        }

        /// <summary>
        /// The SetTransition.
        /// </summary>
        /// <param name="state"> The state. </param>
        private void SetTransition( bool state )
        {
            onConsole?.Invoke( $"COVER: {device.Name} SetTransition( state = {state}, hasTransition = {device.hasTransition}, hasMultiState = {settings.hasMultiState}, useOnlyFeedback = {settings.useOnlyFeedback} )" );

            // Any earlier timer is disposed first so a reversed command cannot later finish the
            // old move.
            transition?.Dispose();

            // Without multi-state and without a transition, device.state is left untouched; with
            // multi-state no timer is made but the moving state is still set.
            if ( !settings.hasMultiState )
            {
                if ( !device.hasTransition )
                {
                    return;
                }

                if ( !settings.useOnlyFeedback )
                {
                    // A close uses transitionClose and an open transitionOpen; a time of 0 returns
                    // without a timer and without a moving state.
                    var time = state ? device.transitionClose : device.transitionOpen;

                    if ( time == 0 )
                    {
                        return;
                    }

                    // With feedback-only no timer is created, so the move ends only through device
                    // feedback; otherwise this timer later calls SOLNOTECTimer_OnElapsed.
                    transition = new SOLNOTECTimer( SOLNOTECTimer_OnElapsed, time, false, true );
                }
            }

            // Marks the cover as moving toward the target: closing for true, opening for false.
            device.state = state ? SOLNOTECMoveState.closing : SOLNOTECMoveState.opening;
        }

        /// <summary>
        /// The SOLNOTECTimer_OnElapsed.
        /// </summary>
        private void SOLNOTECTimer_OnElapsed()
        {
            onConsole?.Invoke( $"COVER: {device.Name} SOLNOTECTimer_OnElapsed() isOn={device.isOn}" );
            // Settles the move to its end state from isOn, e.g. a close that set isOn true ends as
            // closed, then Update publishes Closed.
            device.state = device.isOn ? SOLNOTECMoveState.closed : SOLNOTECMoveState.opened;
            Update();
        }

        #endregion


        #region EVENTS

        /// <summary>
        /// The establishEvents.
        /// </summary>
        public void establishEvents()
        {
            onConsole?.Invoke( $"COVER: {device.Name} establishEvents( owner = {owner} )" );

            // Each event is rebuilt so a change to hasEvents or coverType since the last call
            // takes effect.
            SOLNOTECEvent_ReInit( "CoverOpen",    "Open"    );
            SOLNOTECEvent_ReInit( "CoverOpening", "Opening" );
            SOLNOTECEvent_ReInit( "CoverClosing", "Closing" );
            SOLNOTECEvent_ReInit( "CoverClosed",  "Closed"  );
        }

        /// <summary>
        /// The SOLNOTECEvent_ReInit.
        /// </summary>
        /// <param name="name"> The name. </param>
        /// <param name="text"> The text. </param>
        private void SOLNOTECEvent_ReInit( string name, string text )
        {
            onConsole?.Invoke( $"COVER: {device.Name} SOLNOTECEvent_Initialize( name = {name}, text = {text}, hasEvents = {settings.hasEvents} )" );

            // The old event is always removed; it is recreated only when hasEvents is set, so
            // turning events off leaves none registered.
            SOLNOTECEvent.Remove( owner, name );

            if ( settings.hasEvents )
            {
                owner.Events[ name ] = new SOLNOTECEvent( owner, name, $"{settings.coverType} {text}", alive: true );
            }
        }

        /// <summary>
        /// The SOLNOTECEvent_Trigger.
        /// </summary>
        /// <param name="state"> The state. </param>
        /// <param name="name"> The name. </param>
        private void SOLNOTECEvent_Trigger ( int state, string name )
        {
            onConsole?.Invoke( $"COVER: {device.Name} SOLNOTECEvent_Trigger( name = {name}, state = {state}, _last = {last} )" );

            // Fires only on a change of state code and only if the event exists; repeated polls in
            // the same state, e.g. two Updates while closed with code 1, fire CoverClosed once.
            if ( ( last != state ) &&  owner.Events.ContainsKey( name ) )
            {
                owner.Events[ name ].Trigger();
            }

            // last is updated even when no event is registered, so enabling events later does not
            // replay the current state.
            last = state; 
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
                onConsole?.Invoke( $"COVER: {device.Name} handleInitialization()" );

                // Start Update Timer
                owner.startPolling();
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"COVER: {device.Name} handleInitialization() Unknown Fault", e );
            }
        }

        #endregion


        #region UPDATE

        /// <summary>
        /// The update.
        /// </summary>
        public void update()
        {
            try
            {
                // Only logs; unlike Update it publishes no properties or events.
                onConsole?.Invoke( $"COVER: {device.Name} update() Called isOn = {device.isOn}" );
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"COVER: {device.Name} Update() Unknown Fault", e );
            }
        }
        
        /// <summary>
        /// The Update.
        /// </summary>
        public void Update()
        {
            onConsole?.Invoke( $"COVER: {device.Name} Update() Category={device.Category}, isLicensed={owner.isLicensed}, isOn={device.isOn}, isMoving={device.isMoving}, isAvailable={device.isAvailable}" );

            // An unlicensed owner leaves all properties as they are, including LicenseState.
            if ( !owner.isLicensed )
            {
                return;
            }

            try
            {
                // Availability
                ( ( SOLNOTECProperty<bool> ) owner.Properties[ "LicenseState" ] ).Value = device.isAvailable;

                // Check if Online
                if ( !device.isAvailable )
                {
                    // An unavailable device keeps its last CoverError and CoverState; only
                    // LicenseState shows the change.
                    return;
                }

                (( SOLNOTECProperty<EntryError?> ) owner.Properties[ "CoverError" ]).Value = cover_entryError();

                // State Handlers
                if ( device.isMoving )
                {
                    if ( device.isOn )
                    {
                        (( SOLNOTECProperty<EntryState?> ) owner.Properties[ "CoverState" ]).Value = EntryState.Closing;
                        SOLNOTECEvent_Trigger( 2, "CoverClosing" );
                    }
                    else
                    {
                        (( SOLNOTECProperty<EntryState?> ) owner.Properties[ "CoverState" ]).Value = EntryState.Opening;
                        SOLNOTECEvent_Trigger( 3, "CoverOpening" );
                    }
                }
                else
                {
                    if ( device.isOn )
                    {
                        (( SOLNOTECProperty<EntryState?> ) owner.Properties[ "CoverState" ]).Value = EntryState.Closed;
                        SOLNOTECEvent_Trigger( 1, "CoverClosed" );
                    }
                    else
                    {
                        (( SOLNOTECProperty<EntryState?> ) owner.Properties[ "CoverState" ]).Value = EntryState.Open;
                        SOLNOTECEvent_Trigger( 4, "CoverOpen" );
                    }
                }
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"COVER: {device.Name} Update() Unknown Fault", e );
            }
        }

        #endregion


        #region EVENT & ACTION Handlers

        /// <summary>
        /// Open sends false and close sends true to Set; toggle sends the opposite of the current
        /// isOn, so a closed cover opens.
        /// </summary>
        private void SOLNOTECAction_UI_open  ( string action, IDictionary<string, DriverEntityValue> values ) =>  Set( false );

        private void SOLNOTECAction_UI_close   ( string action, IDictionary<string, DriverEntityValue> values ) =>  Set( true  );

        private void SOLNOTECAction_UI_toggle  ( string action, IDictionary<string, DriverEntityValue> values ) =>  Set( !device.isOn );

        #endregion

    }
}

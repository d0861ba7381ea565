using System;
using System.Collections.Generic;

using Crestron.DeviceDrivers.SDK.EntityModel;

using SOLNOTEC.Support;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Defines the <see cref="CPLLCSDKDeviceTriState"/>: the adapter of an open / close / stop device with tilt (a shade).
    /// </summary>
    /// <remarks>
    /// Every command reaches the device only while the owner is licensed. The device reports no position, so the
    /// cover state is shown as opening / closing for the device's transition time, then open / closed.
    /// </remarks>
    public class CPLLCSDKDeviceTriState : ICPLLCDevice, ICPLLCDeviceExtension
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
        /// Defines the device.
        /// </summary>
        private readonly SOLNOTECTriStateDevice device;

        /// <summary>
        /// Defines the owner.
        /// </summary>
        private readonly ICPLLCOwner owner;

        /// <summary>
        /// Defines the settings.
        /// </summary>
        private readonly CPLLCSDKDeviceSettings settings;

        /// <summary>
        /// The running move: ends it in its final state.
        /// </summary>
        private SOLNOTECTimer transition;

        /// <summary>
        /// The cover state last shown (events fire on change).
        /// </summary>
        private EntryState? last;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CPLLCSDKDeviceTriState"/> class.
        /// </summary>
        /// <param name="owner"> The owner. </param>
        /// <param name="device"> The device. </param>
        public CPLLCSDKDeviceTriState( ICPLLCOwner owner, SOLNOTECTriStateDevice device )
        {
            this.owner = owner;
            this.device = device;
            settings = owner.Settings;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the console method (null unless testing).
        /// </summary>
        public Action<string> onConsole
        {
            get => ( owner?.isTesting ?? true ) ? consoleMethod : null;
            set { consoleMethod = value; }
        }

        #endregion

        #region COMMONLY USED METHODS

        /// <summary>
        /// The Link: shows the current state.
        /// </summary>
        public void Link()
        {
            onConsole?.Invoke( $"TRISTATE: {device.Name} Link Called" );

            update();
        }

        /// <summary>
        /// The RetrieveAttributes.
        /// </summary>
        public void RetrieveAttributes()
        {
            // No User Attributes: the standard prompts are read by the owner
        }

        /// <summary>
        /// The Dispose.
        /// </summary>
        public void Dispose()
        {
            transition?.Dispose();

            owner.stopPolling();
        }

        #endregion

        #region ATTRIBUTES

        /// <summary>
        /// The establishAttributes: the standard prompts of a cover with a UI.
        /// </summary>
        /// <param name="func"> The <see cref="DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc"/>. </param>
        public void establishAttributes( DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func )
        {
            try
            {
                onConsole?.Invoke( $"TRISTATE: {device.Name} establishAttributes( Testing = {owner.isTesting}, Model = {device.Model} [{device.ID}] )" );

                owner.beginExtension( true, true );

                owner.Configuration.addStep( $"Specific Attributes" );

                owner.standardPromptsExtension();

                owner.endExtension( func );
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"TRISTATE: {device.Name} establishAttributes() Unknown Fault", e );
            }
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// The establishProperties: the standard UI properties and the cover state.
        /// </summary>
        public void establishProperties()
        {
            onConsole?.Invoke( $"TRISTATE: {device.Name} establishProperties()" );

            owner.Base.establishPropertiesUI();
            owner.Base.establishPropertiesMain();

            owner.Properties[ "CoverState" ] = new SOLNOTECProperty<EntryState?>( owner, "CoverState" );
            owner.Properties[ "CoverStateValues" ] = new SOLNOTECProperty<ICollection<EntryState>>( owner, "CoverStateValues" )
            {
                Value = new[] { EntryState.Closed, EntryState.Open, EntryState.Opening, EntryState.Closing }
            };
        }

        /// <summary>
        /// The cover state of the device's move state (unknown until the first move; stopped part-way is open).
        /// </summary>
        private EntryState? coverState()
        {
            switch ( device.state )
            {
                case SOLNOTECMoveState.unknown : return null;
                case SOLNOTECMoveState.closed  : return EntryState.Closed;
                case SOLNOTECMoveState.opening : return EntryState.Opening;
                case SOLNOTECMoveState.closing : return EntryState.Closing;
                default                        : return EntryState.Open;
            }
        }

        #endregion

        #region ACTIONS

        /// <summary>
        /// The establishActions: open and close, and stop and tilt as the device has them.
        /// </summary>
        public void establishActions()
        {
            onConsole?.Invoke( $"TRISTATE: {device.Name} establishActions( hasStop = {device.hasStop}, hasOpenTilt = {device.hasOpenTilt}, hasCloseTilt = {device.hasCloseTilt} )" );

            SOLNOTECAction.UI( owner, "Services.Open"  ).onExecuted = ( a, v ) => move( "Open",  device.setOpen,  SOLNOTECMoveState.opening, SOLNOTECMoveState.opened, device.transitionOpen );
            SOLNOTECAction.UI( owner, "Services.Close" ).onExecuted = ( a, v ) => move( "Close", device.setClose, SOLNOTECMoveState.closing, SOLNOTECMoveState.closed, device.transitionClose );

            if ( device.hasStop )
            {
                SOLNOTECAction.UI( owner, "Services.Stop" ).onExecuted = ( a, v ) =>
                {
                    var state = device.isMoving ? SOLNOTECMoveState.stopped : device.state;
                    move( "Stop", device.setStop, state, state, 0 );
                };
            }

            if ( device.hasOpenTilt )
            {
                SOLNOTECAction.UI( owner, "Services.TiltOpen" ).onExecuted = ( a, v ) => send( "TiltOpen", device.setTiltOpen );
            }

            if ( device.hasCloseTilt )
            {
                SOLNOTECAction.UI( owner, "Services.TiltClose" ).onExecuted = ( a, v ) => send( "TiltClose", device.setTiltClose );
            }
        }

        /// <summary>
        /// Sends one command to the device, only while licensed.
        /// </summary>
        /// <returns> True when sent. </returns>
        private bool send( string command, Action call )
        {
            onConsole?.Invoke( $"TRISTATE: {device.Name} {command}( isLicensed = {owner.isLicensed}, state = {device.state} )" );

            if ( !owner.isLicensed )
            {
                return false;
            }

            call();

            return true;
        }

        /// <summary>
        /// Sends a move command, shows the moving state and, after the transition time, the final one.
        /// </summary>
        private void move( string command, Action call, SOLNOTECMoveState moving, SOLNOTECMoveState final, long time )
        {
            if ( !send( command, call ) )
            {
                return;
            }

            transition?.Dispose();
            transition = null;

            if ( moving != final && device.hasTransition && time > 0 )
            {
                device.state = moving;
                transition = new SOLNOTECTimer( () => { device.state = final; update(); }, time, false, true );
            }
            else
            {
                device.state = final;
            }

            update();
        }

        #endregion

        #region EVENTS

        /// <summary>
        /// The establishEvents: CoverOpen, CoverOpening, CoverClosing, CoverClosed.
        /// </summary>
        public void establishEvents()
        {
            onConsole?.Invoke( $"TRISTATE: {device.Name} establishEvents( hasEvents = {settings.hasEvents} )" );

            foreach ( var state in new[] { EntryState.Open, EntryState.Opening, EntryState.Closing, EntryState.Closed } )
            {
                SOLNOTECEvent.Remove( owner, $"Cover{state}" );

                if ( settings.hasEvents )
                {
                    owner.Events[ $"Cover{state}" ] = new SOLNOTECEvent( owner, $"Cover{state}", $"{settings.coverType} {state}", alive: true );
                }
            }
        }

        #endregion

        #region INITIALIZATION

        /// <summary>
        /// The handleInitialization.
        /// </summary>
        public void handleInitialization()
        {
            onConsole?.Invoke( $"TRISTATE: {device.Name} handleInitialization()" );

            owner.startPolling();
        }

        #endregion

        #region UPDATE

        /// <summary>
        /// The update: the cover state, its event and the UI (nothing while unlicensed).
        /// </summary>
        public void update()
        {
            onConsole?.Invoke( $"TRISTATE: {device.Name} update( state = {device.state}, isLicensed = {owner.isLicensed} )" );

            if ( !owner.isLicensed )
            {
                return;
            }

            try
            {
                var state = coverState();

                ( ( SOLNOTECProperty<EntryState?> ) owner.Properties[ "CoverState" ] ).Value = state;

                if ( state != last && owner.Events.ContainsKey( $"Cover{state}" ) )
                {
                    owner.Events[ $"Cover{state}" ].Trigger();
                }

                last = state;

                updateUI();
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"TRISTATE: {device.Name} update() Unknown Fault", e );
            }
        }

        /// <summary>
        /// The updateUIInitialize: the page with the open, stop and close buttons.
        /// </summary>
        public void updateUIInitialize()
        {
            onConsole?.Invoke( $"TRISTATE: {device.Name} updateUIInitialize( isLicensed = {owner.isLicensed} )" );

            if ( !owner.isLicensed )
            {
                return;
            }

            CPLLCSDKDeviceUI.initialize( owner, CPLLCSDKDeviceUI.page( settings,
                ( CPLLCSDKUIX.openButton( settings ),          "Services.Open"  ),
                ( CPLLCSDKUIX.stopButton( device, settings ),  "Services.Stop"  ),
                ( CPLLCSDKUIX.closeButton( settings ),         "Services.Close" ) ) );
        }

        /// <summary>
        /// The updateUI: the tile icon and the state text.
        /// </summary>
        public void updateUI()
        {
            try
            {
                if ( !CPLLCSDKDeviceUI.canShow( owner ) )
                {
                    return;
                }

                if ( !owner.isInitialized )
                {
                    updateUIInitialize();
                }

                switch ( coverState() )
                {
                    case EntryState.Opening : CPLLCSDKDeviceUI.show( owner, settings.iconOpen,  CPLLCSDKUIX.cleanIt( settings.uiOpening ) );       break;
                    case EntryState.Closing : CPLLCSDKDeviceUI.show( owner, settings.iconClose, CPLLCSDKUIX.cleanIt( settings.uiClosing ) );       break;
                    case EntryState.Closed  : CPLLCSDKDeviceUI.show( owner, settings.iconClose, CPLLCSDKUIX.cleanIt( settings.uiCloseFeedback ) ); break;
                    case EntryState.Open    : CPLLCSDKDeviceUI.show( owner, settings.iconOpen,  CPLLCSDKUIX.cleanIt( settings.uiOpenFeedback ) );  break;
                    default                 : CPLLCSDKDeviceUI.show( owner, settings.iconOpen,  string.Empty );                                    break;
                }
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"TRISTATE: {device.Name} updateUI() Unknown Fault", e );
            }
        }

        #endregion
    }
}

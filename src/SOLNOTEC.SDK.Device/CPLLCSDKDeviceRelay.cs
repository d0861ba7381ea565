using System;
using System.Collections.Generic;

using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Defines the <see cref="CPLLCSDKDeviceRelay"/>: the adapter of an on / off device (relay, binary sensor, input boolean).
    /// </summary>
    /// <remarks>
    /// On is the open side of the settings (fan, fireplace, input boolean label it on), but the close side of a binary sensor,
    /// the one without actions (Settings.hasActions: it only shows its state). Fan and fireplace add their model's values (addValue).
    /// </remarks>
    public class CPLLCSDKDeviceRelay : ICPLLCDevice, ICPLLCDeviceExtension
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
        private readonly SOLNOTECRelayDevice device;

        /// <summary>
        /// Defines the owner.
        /// </summary>
        private readonly ICPLLCOwner owner;

        /// <summary>
        /// Defines the settings.
        /// </summary>
        private readonly CPLLCSDKDeviceSettings settings;

        /// <summary>
        /// The on state last shown (events fire on change).
        /// </summary>
        private bool? last;

        /// <summary>
        /// The model's values beside on / off: how each is shown, and how its set action is created.
        /// </summary>
        private readonly List<Action> showValues = new List<Action>(), createActions = new List<Action>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CPLLCSDKDeviceRelay"/> class.
        /// </summary>
        /// <param name="owner"> The owner. </param>
        /// <param name="device"> The device. </param>
        public CPLLCSDKDeviceRelay( ICPLLCOwner owner, SOLNOTECRelayDevice device )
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
            onConsole?.Invoke( $"RELAY: {device.Name} Link Called" );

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
        public void Dispose() => owner.stopPolling();

        #endregion

        #region ATTRIBUTES

        /// <summary>
        /// The establishAttributes: the standard prompts of a device with a UI.
        /// </summary>
        /// <param name="func"> The <see cref="DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc"/>. </param>
        public void establishAttributes( DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func )
        {
            try
            {
                onConsole?.Invoke( $"RELAY: {device.Name} establishAttributes( Testing = {owner.isTesting}, Model = {device.Model} [{device.ID}] )" );

                owner.beginExtension( true, false );

                owner.Configuration.addStep( $"Specific Attributes" );

                owner.standardPromptsExtension();

                owner.endExtension( func );
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"RELAY: {device.Name} establishAttributes() Unknown Fault", e );
            }
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// The establishProperties: the standard UI properties, the on state and the model's values.
        /// </summary>
        public void establishProperties()
        {
            onConsole?.Invoke( $"RELAY: {device.Name} establishProperties()" );

            owner.Base.establishPropertiesUI();
            owner.Base.establishPropertiesMain();

            owner.Properties[ "IsOn" ] = new SOLNOTECProperty<bool>( owner, "IsOn" );

            establishValues();
        }

        /// <summary>
        /// Adds the model's values beside on / off (see <see cref="addValue{T}"/>); none for a relay.
        /// </summary>
        protected virtual void establishValues()
        {
        }

        /// <summary>
        /// Adds a value the model has: a property showing it and an action "Set{name}" (parameter "value") that stores
        /// it and calls the model's setter, only while licensed.
        /// </summary>
        protected void addValue<T>( bool has, string name, Func<T> read, Func<IDictionary<string, DriverEntityValue>, T> parameter, Action<T> write )
        {
            if ( !has )
            {
                return;
            }

            owner.Properties[ name ] = new SOLNOTECProperty<T>( owner, name );

            showValues.Add( () => ( ( SOLNOTECProperty<T> ) owner.Properties[ name ] ).Value = read() );

            createActions.Add( () =>
            {
                var action = new SOLNOTECAction( owner, $"Set{name}" );
                action.AddParameter<T>( "value" );
                action.Create();
                action.onExecuted = ( a, v ) => send( $"Set{name}", () => write( parameter( v ) ) );
            } );
        }

        /// <summary> Reads the "value" parameter. </summary>
        protected static long getLong( IDictionary<string, DriverEntityValue> v ) => SOLNOTECAction.getLong( v, "value" );

        /// <summary> Reads the "value" parameter. </summary>
        protected static bool getBool( IDictionary<string, DriverEntityValue> v ) => SOLNOTECAction.getBool( v, "value" );

        /// <summary> Reads the "value" parameter. </summary>
        protected static string getString( IDictionary<string, DriverEntityValue> v ) => SOLNOTECAction.getString( v, "value" );

        #endregion

        #region ACTIONS

        /// <summary>
        /// The establishActions: on, off and the model's values (none when Settings.hasActions is off).
        /// </summary>
        public void establishActions()
        {
            onConsole?.Invoke( $"RELAY: {device.Name} establishActions( hasActions = {settings.hasActions} )" );

            if ( !settings.hasActions )
            {
                return;
            }

            SOLNOTECAction.UI( owner, "Services.On"  ).onExecuted = ( a, v ) => send( "On",  () => { device.isOn = true;  device.setOn();  } );
            SOLNOTECAction.UI( owner, "Services.Off" ).onExecuted = ( a, v ) => send( "Off", () => { device.isOn = false; device.setOff(); } );

            createActions.ForEach( create => create() );
        }

        /// <summary>
        /// Runs one command on the device, only while licensed, then shows the new state.
        /// </summary>
        private void send( string command, Action call )
        {
            onConsole?.Invoke( $"RELAY: {device.Name} {command}( isLicensed = {owner.isLicensed}, isOn = {device.isOn} )" );

            if ( !owner.isLicensed )
            {
                return;
            }

            call();

            update();
        }

        #endregion

        #region EVENTS

        /// <summary>
        /// The establishEvents: StateOn, StateOff.
        /// </summary>
        public void establishEvents()
        {
            onConsole?.Invoke( $"RELAY: {device.Name} establishEvents( hasEvents = {settings.hasEvents} )" );

            foreach ( var name in new[] { "On", "Off" } )
            {
                SOLNOTECEvent.Remove( owner, $"State{name}" );

                if ( settings.hasEvents )
                {
                    owner.Events[ $"State{name}" ] = new SOLNOTECEvent( owner, $"State{name}", $"{settings.coverType} {name}", alive: true );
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
            onConsole?.Invoke( $"RELAY: {device.Name} handleInitialization()" );

            owner.startPolling();
        }

        #endregion

        #region UPDATE

        /// <summary>
        /// The update: the on state, its event, the model's values and the UI (nothing while unlicensed).
        /// </summary>
        public void update()
        {
            onConsole?.Invoke( $"RELAY: {device.Name} update( isOn = {device.isOn}, isLicensed = {owner.isLicensed} )" );

            if ( !owner.isLicensed )
            {
                return;
            }

            try
            {
                ( ( SOLNOTECProperty<bool> ) owner.Properties[ "IsOn" ] ).Value = device.isOn;

                var name = device.isOn ? "StateOn" : "StateOff";

                if ( device.isOn != last && owner.Events.ContainsKey( name ) )
                {
                    owner.Events[ name ].Trigger();
                }

                last = device.isOn;

                showValues.ForEach( show => show() );

                updateUI();
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"RELAY: {device.Name} update() Unknown Fault", e );
            }
        }

        /// <summary>
        /// The updateUIInitialize: the page, with the on and off buttons when the device has actions.
        /// </summary>
        public void updateUIInitialize()
        {
            onConsole?.Invoke( $"RELAY: {device.Name} updateUIInitialize( isLicensed = {owner.isLicensed} )" );

            if ( !owner.isLicensed )
            {
                return;
            }

            CPLLCSDKDeviceUI.initialize( owner, settings.hasActions
                ? CPLLCSDKDeviceUI.page( settings, ( CPLLCSDKUIX.openButton( settings ), "Services.On" ), ( CPLLCSDKUIX.closeButton( settings ), "Services.Off" ) )
                : CPLLCSDKDeviceUI.page( settings ) );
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

                var close = device.isOn != settings.hasActions;  // on shows the open side, a sensor's on its close side

                CPLLCSDKDeviceUI.show( owner, close ? settings.iconClose : settings.iconOpen,
                                              CPLLCSDKUIX.cleanIt( close ? settings.uiCloseFeedback : settings.uiOpenFeedback ) );
            }
            catch ( Exception e )
            {
                onException?.Invoke( $"RELAY: {device.Name} updateUI() Unknown Fault", e );
            }
        }

        #endregion
    }
}

using System.Linq;

using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// The tile and page of the open / close and on / off adapters, written on the standard UI properties
    /// that the owner creates (establishPropertiesUI / establishPropertiesMain).
    /// </summary>
    internal static class CPLLCSDKDeviceUI
    {
        #region PAGE

        /// <summary>
        /// Builds the page: one button per active <see cref="CPLLCSDKUIXButton"/>, each calling its UI command.
        /// </summary>
        internal static string page( CPLLCSDKDeviceSettings settings, params (CPLLCSDKUIXButton button, string command)[] buttons )
        {
            return CPLLCSDKUIX.uiHeader( settings.hasHome, settings.hasRoom, settings.hasClick, settings.hasTileOnly, settings.hasPin )
                 + CPLLCSDKUIX.uiPageBegin( p.ez( 51347177 ), true )
                 + CPLLCSDKUIX.uiControlGroupBegin()
                 + CPLLCSDKUIX.uiButtonGroupBegin()
                 + string.Concat( buttons.Where( b => b.button.active ).Select( b => CPLLCSDKUIX.uiBeginOfLine( "button", 18 )
                                                                                  + CPLLCSDKUIX.uiAttribute( "icon", b.button.icon )
                                                                                  + CPLLCSDKUIX.uiAttribute( "text", b.button.uiText )
                                                                                  + CPLLCSDKUIX.uiButtonAction( b.command )
                                                                                  + CPLLCSDKUIX.uiEndofLine() ) )
                 + CPLLCSDKUIX.uiButtonGroupEnd()
                 + CPLLCSDKUIX.uiControlGroupEnd()
                 + CPLLCSDKUIX.uiPageEnd()
                 + CPLLCSDKUIX.uiFooter();
        }

        #endregion

        #region TILE

        /// <summary>
        /// True when the UI may be written: no device error, not configuring, licensed.
        /// </summary>
        internal static bool canShow( ICPLLCOwner owner ) => !owner.Base._hasError && !owner.initializing && owner.isLicensed;

        /// <summary>
        /// Writes the page and the tile title, and marks the UI initialized.
        /// </summary>
        internal static void initialize( ICPLLCOwner owner, string page )
        {
            using ( owner.Base.PropertyChangeTracker.StartBatchedUpdate() )
            {
                set( owner, p.ez( 51347056 ), page );
                set( owner, p.ez( 51347055 ), string.Empty );
                set( owner, p.ez( 51347223 ), owner.Settings.uiTitle );
            }

            owner.isInitialized = true;
        }

        /// <summary>
        /// Writes the tile icon and the state text.
        /// </summary>
        internal static void show( ICPLLCOwner owner, string icon, string status )
        {
            using ( owner.Base.PropertyChangeTracker.StartBatchedUpdate() )
            {
                set( owner, p.ez( 51347238 ), icon );
                set( owner, p.ez( 51347037 ), status );
                set( owner, p.ez( 51347020 ), status );
            }
        }

        private static void set( ICPLLCOwner owner, string key, string value ) => ( ( SOLNOTECProperty<string> ) owner.Properties[ key ] ).Value = value;

        #endregion
    }
}

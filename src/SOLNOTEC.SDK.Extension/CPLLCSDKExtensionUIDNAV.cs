/*
 * Renders a five-direction pad whose directions are bound to five sequence actions, one per key.
 * Each action runs handleKey with a 1-based key number, which raises that key's event when
 * hasEvent is set and then calls onKeyPressed. Keys and UI action names come from two parallel
 * arrays indexed by key - 1.
 */
namespace SOLNOTEC.SDK.Extension
{
    using System;

    /// <summary>
    /// A direction pad: up, down, left, right and home (keys 1 to 5). A press from the UI calls <see cref="onKeyPressed"/>
    /// with the key and, with <c>hasEvent</c>, raises that key's event.
    /// </summary>
    public class CPLLCSDKExtensionUIDNAV : CPLLCSDKExtensionUIBase
    {
        /// <summary>
        /// Key numbers 1 to 5 index this array as key - 1, so a key outside 1..5 would throw in the
        /// name helpers.
        /// </summary>
        private static readonly string[] keys = { "Up", "Down", "Left", "Right", "Home" };
        /// <summary>
        /// Same order as keys, so Home is bound to the pad's centerAction.
        /// </summary>
        private static readonly string[] uiActions = { "upAction", "downAction", "leftAction", "rightAction", "centerAction" };
        public Action<long> onKeyPressed;

        #region Constructor

        public CPLLCSDKExtensionUIDNAV(ICPLLCOwner owner, string type, int id)
        {
            this.setOwner(owner);
            this.setSettings(owner?.Settings);
            this.setType(type);
            this.setId(id);
            this.Prefix = "dn";
        }

        #endregion

        #region Names

        /// <summary>
        /// For example, key 1 gives solnotecName + ".up".
        /// </summary>
        private string caKey(int key) => this.solnotecName + "." + keys[key - 1].ToLowerInvariant();

        private string evKey(int key) => this.solnotecName + ".pressed." + keys[key - 1].ToLowerInvariant();

        #endregion

        #region Lifecycle

        public override void Dispose()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Disposing");
        }

        public override void establishActions()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Actions");
            // Registered without a hasSequence check, because createUI binds each pad direction to
            // these action names.
            for (int key = 1; key <= keys.Length; key++)
            {
                int pressed = key;
                // The loop value is copied so each lambda keeps its own key.
                this.addSequenceAction(this.caKey(key), friendlyName(this.getSettings()?.coverType, this.getType() + " " + keys[key - 1]), () => this.handleKey(pressed));
            }
        }

        public override void establishEvents()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Establish Events hasEvent {this.hasEvent}");
            for (int key = 1; key <= keys.Length; key++)
            {
                // Each key's event is removed first, so a repeated call with hasEvent now false
                // leaves none.
                this.removeEvent(this.evKey(key));
                if (this.hasEvent)
                {
                    this.addEvent(this.evKey(key), friendlyName(this.getSettings()?.coverType, this.getType() + " " + keys[key - 1] + " Pressed"));
                }
            }
        }

        public override string createUI(int indent = 15)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Create UI indent {indent}");
            string ui = CPLLCSDKUIX.uiBeginOfLine("dpad", indent) + CPLLCSDKUIX.uiId(this.Id);
            for (int key = 1; key <= keys.Length; key++)
            {
                // Each direction attribute names its key's action, in the order of uiActions.
                ui += CPLLCSDKUIX.uiDNAVAction(uiActions[key - 1], this.caKey(key));
            }
            return ui + this.uiCommon() + CPLLCSDKUIX.uiEndofLine();
        }

        public override void initializeUI()
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Initialize UI");
            this.updateUI();
            this.setUIInitialized(true);
        }

        #endregion

        #region Handlers

        /// <summary>A key from the UI (runs only while active).</summary>
        private void handleKey(int key)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Key {key} {keys[key - 1]}");
            // Events exist only when hasEvent is set, so raising is skipped otherwise.
            if (this.hasEvent)
            {
                this.raiseEvent(this.evKey(key));
            }
            // The int key is widened to the long the callback takes.
            this.onKeyPressed?.Invoke(key);
        }

        #endregion
    }
}

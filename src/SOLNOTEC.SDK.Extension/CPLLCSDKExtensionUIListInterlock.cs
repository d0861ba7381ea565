namespace SOLNOTEC.SDK.Extension
{
    /// <summary>
    /// A button list where one button at a time is the current one: a press makes it current, the device can set it
    /// through <see cref="setMode"/>; the current button is shown disabled and its name is on an entity property.
    /// </summary>
    public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
    {
        private int current = -1;

        #region Constructor

        public CPLLCSDKExtensionUIListInterlock(ICPLLCOwner owner, string type, int id, string item, int number)
            : base(owner, type, id, item, number)
        {
            this.Prefix = "il";
        }

        #endregion

        #region Values

        /// <summary>Name of the current button, empty if none.</summary>
        public string Current => this.isNamed(this.current) ? this.names[this.current] : string.Empty;

        private string prCurrent => this.solnotecName + ".current";

        /// <summary>Makes the named button current without pressing it (unknown names: none is current).</summary>
        public void setMode(string mode)
        {
            onConsole?.Invoke($"{this.Id} {this.getType()} Set mode {mode}");
            this.setCurrent(this.find(mode));
        }

        private void setCurrent(int index)
        {
            this.current = index;
            this.setProperty(this.prCurrent, this.Current);
            this.updateUI();
        }

        #endregion

        #region Lifecycle

        public override void establishProperties()
        {
            base.establishProperties();
            this.addProperty<string>(this.prCurrent).Value = this.Current;
        }

        public override void initializeUI()
        {
            base.initializeUI();
            this.setProperty(this.prCurrent, this.Current);
        }

        #endregion

        #region Handlers

        protected override bool canPress(int index) => index != this.current;

        protected override void pressed(int index)
        {
            this.setCurrent(index);
            base.pressed(index);
        }

        #endregion
    }
}

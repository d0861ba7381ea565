namespace SOLNOTEC.BaseClass
{
	/// <summary>
	/// A simple on/off or dimmable lighting sub-light.
	/// </summary>
	public class SOLNOTECSubLight
    {
        bool _isPresent;
        bool _isShown = true;
        bool _hasLevel;
        bool _isOn;
        double _level;

		/// <summary>Instantiates a lighting sub-light.</summary>
		public SOLNOTECSubLight()
        {

        }

		/// <summary>True when the sub-light is present.</summary>
		public bool isPresent { get { return _isPresent; } set { _isPresent = value; } }
		/// <summary>True when the GUI should show this light.</summary>
		public bool isShown { get { return _isShown; } set { _isShown = value; } }
		/// <summary>True when the sub-light is dimmable (level is reported); false for a pure on/off light.</summary>
		public bool hasLevel { get { return _hasLevel; } set { _hasLevel = value; } }
		/// <summary>True when the light is currently on.</summary>
		public bool isOn { get { return _isOn; } set { _isOn = value; } }
		/// <summary>Current dim level.</summary>
		public double level { get { return _level; } set { _level = value; } }
		SOLNOTECScale _scale = new SOLNOTECScale();
		/// <summary>Min/max/step bounds for `level`.</summary>
		public SOLNOTECScale scale { get { return _scale; } set { _scale = value; } }
	}
}

using System;

namespace SOLNOTEC.BaseClass
{
	/// <summary>
	/// Snow-melt controller device. Mode is exposed as the raw SOLNOTECSnowMeltMode enum.
	/// Setters: setStart, setStop, setMeltGroup(int).
	/// </summary>
	public class SOLNOTECSnowMeltDevice : SOLNOTECBaseDevice
	{
        SOLNOTECSnowMeltMode _mode;
        bool _hasSlabTemp;
        double _slabTemp;
        bool _hasOutdoorTemp;
        double _outdoorTemp;
        bool _hasMeltGroup;
        bool _hasStartStop = true;
        bool _useFahrenheit = true;

		/// <summary>
		/// Instantiates a snow-melt device. hasStartStop and useFahrenheit default to true.
		/// </summary>
		public SOLNOTECSnowMeltDevice()
        {

        }

        /// <summary>Current snow-melt mode as reported by the controller.</summary>
        public SOLNOTECSnowMeltMode mode { get { return _mode; } set { _mode = value; } }
        /// <summary>True when mode is SOLNOTECSnowMeltMode.melting.</summary>
        public bool isMelting { get { return mode == SOLNOTECSnowMeltMode.melting; } }
        /// <summary>True when mode is idle or melting.</summary>
        public bool isEnabled { get { return mode == SOLNOTECSnowMeltMode.idle || mode == SOLNOTECSnowMeltMode.melting; } }
        /// <summary>True when the start/stop flow exists.</summary>
        public bool hasStartStop { get { return _hasStartStop; } set { _hasStartStop = value; } }
        /// <summary>True when temperatures are reported in Fahrenheit; false for Celsius.</summary>
        public bool useFahrenheit { get { return _useFahrenheit; } set { _useFahrenheit = value; } }
        /// <summary>True when the slab temperature sensor is present.</summary>
        public bool hasSlabTemp { get { return _hasSlabTemp; } set { _hasSlabTemp = value; } }
        /// <summary>Current slab temperature (units per useFahrenheit).</summary>
        public double slabTemp { get { return _slabTemp; } set { _slabTemp = value; } }
        /// <summary>True when an outdoor temperature sensor is present.</summary>
        public bool hasOutdoorTemp { get { return _hasOutdoorTemp; } set { _hasOutdoorTemp = value; } }
        /// <summary>Current outdoor temperature (units per useFahrenheit).</summary>
        public double outdoorTemp { get { return _outdoorTemp; } set { _outdoorTemp = value; } }
        /// <summary>True when the device supports melt-group assignment.</summary>
        public bool hasMeltGroup { get { return _hasMeltGroup; } set { _hasMeltGroup = value; } }
		SOLNOTECRange _meltGroup = new SOLNOTECRange { min = 1.0, max = 12.0, step = 1.0, value = 1.0 };
		/// <summary>1-12 melt group range.</summary>
		public SOLNOTECRange meltGroup { get { return _meltGroup; } set { _meltGroup = value; } }

		/// <summary>Diagnostics string with ID, name, mode and temperatures.</summary>
		public override string ToString()
        {
            return String.Format("id[{0}] name[{1}] mode[{2}] slab[{3}] outdoor[{4}]",
                ID, Name, mode,
                hasSlabTemp ? String.Format("{0}", slabTemp) : "na",
                hasOutdoorTemp ? String.Format("{0}", outdoorTemp) : "na");
        }

		/// <summary>Override to begin the snow-melt cycle.</summary>
		public virtual void setStart() { }
		/// <summary>Override to end the snow-melt cycle.</summary>
		public virtual void setStop() { }
		/// <summary>Override to assign the controller to a specific melt group.</summary>
		public virtual void setMeltGroup(int group) { }
	}
}

using System;

namespace SOLNOTEC.BaseClass
{
	/// <summary>
	/// A switched lighting load (on/off or dimmable).
	/// </summary>
	public class SOLNOTECSwitchDevice : SOLNOTECBaseDevice
	{
        SOLNOTECSwitchCat _category;
        bool _isDimmable;
        bool _hasIntRamp;
        double _i;
        long _tt;
        long _ttUnitMs = 1L;

		/// <summary>Instantiates a switched lighting device.</summary>
		public SOLNOTECSwitchDevice()
        {

        }

		/// <summary>Lighting load category.</summary>
		public SOLNOTECSwitchCat Category { get { return _category; } set { _category = value; } }
		/// <summary>True when the switch is a dimmer.</summary>
		public bool isDimmable { get { return _isDimmable; } set { _isDimmable = value; } }
		/// <summary>True when the switch supports intensity ramping (intUp / intDown / intStop).</summary>
		public bool hasIntRamp { get { return _hasIntRamp; } set { _hasIntRamp = value; } }
		/// <summary>Current intensity value.</summary>
		public double I { get { return _i; } set { _i = value; } }
		SOLNOTECScale _iScale = new SOLNOTECScale();
		/// <summary>Min/max/step bounds for `I`.</summary>
		public SOLNOTECScale IScale { get { return _iScale; } set { _iScale = value; } }
		/// <summary>Current fade/ramp duration in host units.</summary>
		public long TT { get { return _tt; } set { _tt = value; } }
		/// <summary>Multiplier between host fade units and device units. Defaults to 1.</summary>
		public long TTunitMs { get { return _ttUnitMs; } set { _ttUnitMs = value; } }
		/// <summary>`TT` converted into device units. Equals TT when TTunitMs is 0 or less.</summary>
		public long TTdevice { get { return TTunitMs > 0L ? TT / TTunitMs : TT; } set { TT = TTunitMs <= 0L ? value : value * TTunitMs; } }

		/// <summary>
		/// Sets `TT` and turns the load on via setOn(), which drivers override.
		/// </summary>
		public void setOn(long fade)
        {
            if (onConsole != null) onConsole(String.Format("{0} setOn({1})", Name, fade));
            TT = fade;
            setOn();
        }

		/// <summary>
		/// Sets `TT` and turns the load off via setOff(), which drivers override.
		/// </summary>
		public void setOff(long fade)
        {
            if (onConsole != null) onConsole(String.Format("{0} setOff({1})", Name, fade));
            TT = fade;
            setOff();
        }

		/// <summary>
		/// Sets `I` and `TT` on a dimmer and applies via setI() which drivers override.
		/// </summary>
		public void setI(double i, long fade)
        {
            if (onConsole != null) onConsole(String.Format("{0} setI({1},{2})", Name, i, fade));
            I = i;
            TT = fade;
            setI();
        }


		/// <summary>Override to apply the on command to the device. Called by setOn after TT has been updated.</summary>
		public virtual void setOn() { }
		/// <summary>Override to apply the off command to the device. Called by setOff after TT has been updated.</summary>
		public virtual void setOff() { }
		/// <summary>Override to apply the new `I` and `TT` to a dimmer. Called by setI after both fields have been updated.</summary>
		public virtual void setI() { }
		/// <summary>Override to start the intensity ramp up.</summary>
		public virtual void setIntUp() { }
		/// <summary>Override to start the intensity ramp down.</summary>
		public virtual void setIntDown() { }
		/// <summary>Override to stop the intensity ramp.</summary>
		public virtual void setIntStop() { }
	}
}

namespace SOLNOTEC.BaseClass
{
	/// <summary>Three-state device with open, close, stop, position and tilt setters.</summary>
	public class SOLNOTECTriStateDevice : SOLNOTECBaseDeviceOpenCloseStop
    {
        double _position;
        bool _hasOpenTilt;
        bool _hasCloseTilt;

		/// <summary>Instantiates a tri-state device.</summary>
		public SOLNOTECTriStateDevice()
        {

        }

		/// <summary>Current position value.</summary>
		public double position { get { return _position; } set { _position = value; } }
		SOLNOTECScale _positionScale = new SOLNOTECScale();
		/// <summary>Min/max/step bounds for `position`.</summary>
		public SOLNOTECScale positionScale { get { return _positionScale; } set { _positionScale = value; } }
		/// <summary>True when tilt open is available.</summary>
		public bool hasOpenTilt { get { return _hasOpenTilt; } set { _hasOpenTilt = value; } }
		/// <summary>True when tilt close is available.</summary>
		public bool hasCloseTilt { get { return _hasCloseTilt; } set { _hasCloseTilt = value; } }

		/// <summary>Override to drive the device fully open.</summary>
		public virtual void setOpen() { }
		/// <summary>Override to drive the device fully closed.</summary>
		public virtual void setClose() { }
		/// <summary>Override to stop motion.</summary>
		public virtual void setStop() { }
		/// <summary>Override to seek to the given position.</summary>
		public virtual void setPosition(double value) { }
		/// <summary>Override to start tilting open.</summary>
		public virtual void setTiltOpen() { }
		/// <summary>Override to start tilting closed.</summary>
		public virtual void setTiltClose() { }
		/// <summary>Override to seek to the given tilt position.</summary>
		public virtual void setTiltPosition(double value) { }
	}
}

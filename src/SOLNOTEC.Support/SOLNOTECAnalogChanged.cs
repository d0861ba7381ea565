/*
 * Declares a callback that receives an unsigned 16-bit analog value.
 */
using System;


namespace SOLNOTEC.Support
{
	public delegate void SOLNOTECAnalogChanged(UInt16 analog);
}

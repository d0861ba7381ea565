namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECButtonDevice : SOLNOTECBaseDevice
    {
        public SOLNOTECButtonDevice()
        {
        }

        /// <summary>
        /// Abstract method to set the device to the pressed stat, this can be used with interlocks.
        /// </summary>
        public virtual void setPress()
        {
        }

        /// <summary>
        /// Abstract method to set the device to the release interlock state.
        /// </summary>
        public virtual void setRelease()
        {
        }
    }
}

using System;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECBaseActions : IDisposable
    {
        /// <summary>
        /// Notify when console events.
        /// </summary>
        /// 
        #region BaseClass
        public Action<string> onConsole;

        /// <summary>
        /// Notify when a exception occurs, sends back the exception.
        /// </summary>
        public Action<string, Exception> onException;

        /// <summary>
        /// Notify when polling begins.
        /// </summary>              
        public Action onBegin;

        /// <summary>
        /// Notify when polling ends.
        /// </summary>
        public Action onEnd;

        /// <summary>
        /// Notify add or update of all devices
        /// </summary>

        public Action<SOLNOTECBaseDevice> onAdd;
        public Action<SOLNOTECBaseDevice> onUpdate;
        #endregion 

        #region Router
        public Action onInvalidIP;
        public Action onInvalidLogin;
        public Action<string> onError;
        #endregion 

        /// <summary>
        /// Frees the resources used by this class.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}

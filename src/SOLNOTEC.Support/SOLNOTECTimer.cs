using System;
using System.Timers;


namespace SOLNOTEC.Support
{
    public class SOLNOTECTimer : IDisposable
    {
        #region Nested Delegates
        public Action onTimedout;
        public Action<string> onConsole;
        public Action<string, Exception> onException;

        public delegate void onElapsed();
        #endregion Nested Delegates

        #region Private Members

        private Timer timer;
        private onElapsed callback;
        private volatile bool cancelled;
        #endregion Private Members

        #region Methods

        /// <summary>
        /// Invokes the delegate after the interval elapses
        /// </summary>
        /// <param name="callback">delegate to be invoked when the time expires</param>
        /// <param name="seconds">may be how many seconds or milliseconds</param>
        /// <param name="autoReset">set to true for recurring operation</param>
        /// <param name="ms">set to true if the interleave  parameter is in milliseconds</param>
        public SOLNOTECTimer(onElapsed callback, double seconds, bool autoReset = false, bool ms = false)
        {
            this.callback = callback;
            cyCreate(seconds, autoReset, ms);
        }

        /// <summary>
        /// Creates the timer with a seconds or milliseconds parameter
        /// </summary>
        /// <param name="seconds">may be how many seconds or milliseconds</param>
        /// <param name="autoReset">set to true for recurring operation</param>
        /// <param name="ms">set to true if the interleave  parameter is in milliseconds</param>
        public SOLNOTECTimer(double seconds, bool autoReset = false, bool ms = false)
        {
            cyCreate(seconds, autoReset, ms);
        }

        /// <summary>
        /// Stops the background timer; no callbacks are invoked afterwards
        /// </summary>
        public void Dispose()
        {
            if (this.cancelled)
                return;

            this.cancelled = true;

            this.onConsole?.Invoke("SOLNOTECTimer->Dispose()");

            var localtimer = this.timer;
            this.timer = null;

            if (localtimer == null)
                return;

            localtimer.Enabled = false;
            localtimer.Dispose();
        }

        #endregion Methods

        #region Private Methods

        /// <summary>
        /// Initilize and start the background timer
        /// </summary>
        /// <param name="interval">may be how many seconds or milliseconds</param>
        /// <param name="autoReset">set to true for recurring operation</param>
        /// <param name="ms">set to true if the interleave  parameter is in milliseconds</param>
        private void cyCreate(double interval, bool autoReset, bool ms)
        {
            double milliseconds = ms ? interval : (interval * 1000.0);

            // a zero or negative interval cannot count down: arm no timer at all
            if (!(milliseconds > 0.0))
                return;

            // Timer.Interval is a double, but its backing value is an int --
            // lossy to pass any value out of range
            if (milliseconds > int.MaxValue)
                milliseconds = int.MaxValue;

            this.timer = new Timer(milliseconds)
            {
                AutoReset = autoReset
            };

            this.timer.Elapsed += cyTimer;
            this.timer.Enabled = true;
        }

        /// <summary>
        /// Invokes the delegate passed
        /// </summary>
        private void cyTimer(object sender, ElapsedEventArgs e)
        {
            if (this.cancelled)
                return;

            try
            {
                if (this.callback != null)
                    this.callback();
                else
                    onTimedout?.Invoke();
            }
            catch (Exception ex)
            {
                this.onException?.Invoke("SOLNOTECTimer->cyTimer()", ex);
            }
        }
        #endregion
    }
}

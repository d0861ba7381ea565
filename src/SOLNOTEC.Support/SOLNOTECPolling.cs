using System;
using System.Threading;

namespace SOLNOTEC.Support
{
    public class SOLNOTECPolling : IDisposable
    {

        public Action onTimedout;
        public Action<string> onConsole;
        public Action<string, Exception> onException;

        private SOLNOTECTimer timer = null;
        private int timerId = 0;
        private int timedOutId = 0;

        private int seconds = 0;
        private int lastInterval = 0; 
        private int numFailures = 0; 
        public int backoffMaximum = 300;

        private readonly object _lock = new object();

        #region Methods

        public SOLNOTECPolling()
        {
        }

        public void Start(int seconds)
        {
            this.onConsole?.Invoke(
                $"SOLNOTECPolling->Start({seconds})");

            lock (this._lock)
            {
                // record latest user requested interval
                this.seconds = seconds;

                // starting from "zero state"
                this.numFailures = 0; 

                // restart polling at the requested interval
                this.restart(seconds);
            }
        }

        public void Stop()
        {
            this.onConsole?.Invoke(
                $"SOLNOTECPolling->Stop()");

            lock (this._lock)
            {
                this.cancel();
            }
        }

        public void Dispose()
        {
            this.onConsole?.Invoke(
                $"SOLNOTECPolling->Dispose()");

            this.Stop();
        }

        public void PollNow()
        {
            this.onConsole?.Invoke(
                $"SOLNOTECPolling->PollNow()");

            int returnInterval, returnId;

            lock (this._lock)
            {
                if (this.timer == null)
                    return;

                // restart the timer at the current interval
                returnId = this.restart(returnInterval = this.lastInterval);
            }

            // wait until the thread pool is idle before invoking
            ThreadPool.QueueUserWorkItem(_ =>
            {
                this.onConsole?.Invoke(
                    $"SOLNOTECPolling->PollNow()->ThreadPool.QueueUserWorkItem()->Sleep({1})");

                // wait until idle with 1ms expired
                Thread.Sleep(1);

                this.onConsole?.Invoke(
                    $"SOLNOTECPolling->PollNow()->ThreadPool.QueueUserWorkItem()->Restart({returnInterval})");

                lock (this._lock)
                {
                    // stopped or restarted since: leave the timer as it is
                    if (returnId == this.timerId)
                        this.restart(returnInterval);
                }
            });
        }

        public void Failed()
        {
            this.onConsole?.Invoke(
                $"SOLNOTECPolling->Failed()");

            lock (this._lock)
            {
                if (this.numFailures < 16)
                    this.numFailures++;

                this.restart();
            }
        }

        public void Succeeded()
        {
            this.onConsole?.Invoke(
                $"SOLNOTECPolling->Succeeded()");

            lock (this._lock)
            {
                this.numFailures = 0;
                this.restart();
            }
        }

        #endregion

        #region Private Methods

        private void restart()
        {
            this.onConsole?.Invoke(
                $"SOLNOTECPolling->restart() {this.numFailures}");

            if (this.timer == null)
                return;

            // now compute next interval and restart
            var newInterval = this.computeNextInterval();

            // unless we are unchanged
            if (newInterval == this.lastInterval)
                return;

            this.onConsole?.Invoke(
                    $"SOLNOTECPolling->restart()->restart({newInterval})");

            this.restart(newInterval);
        }

        private int computeNextInterval()
        {
            this.onConsole?.Invoke(
                $"SOLNOTECPolling->computeNextInterval()");

            var maxInterval
                = Math.Max(this.seconds, this.backoffMaximum);

            var nextInterval = this.seconds;

            // numFailures:1 is 1 retries at base rate (0 retries)
            // numFailures:2 is 1 retries at 2x rate (1 retries)
            // numFailures:3 is 2 retries at 4x rate (2 retries)
            // numFailures:4 is 3 retries at 8x rate (3 retries)
            // numFailures:5 is 4 retries at 16x rate (4 retries)
            for (var idx = 1; (idx < this.numFailures) && (nextInterval < maxInterval); idx++)
                nextInterval = Math.Min(maxInterval, nextInterval * 2);

            return nextInterval;
        }

        private int restart(int seconds)
        {
            this.onConsole?.Invoke(
                $"SOLNOTECPolling->restart({seconds})");

            // synchronize stop and start
            this.cancel();

            // record last used interval
            this.lastInterval = seconds;

            // non poll request
            if (seconds <= 0)
                return this.timerId;

            // capture the id so the callback can detect
            // that it is no longer active
            var myId = this.timerId;

            // recurring timer at the requested interval
            this.timer = new SOLNOTECTimer(() =>
            {
                this.onConsole?.Invoke(
                    $"SOLNOTECPolling->restart()->new SOLNOTECTimer(FIRED) CALLBACK");

                this.timedOut(myId);
            }, seconds, true);

            return myId;
        }

        private void cancel()
        {
            this.timerId++; // stops all active timers
            this.timer?.Dispose();
            this.timer = null;
        }

        private void timedOut(int myId)
        {
            // event already cancelled
            if (myId != Volatile.Read(ref this.timerId))
                return;

            // avoids multiple threads from invoking timeoutfnc
            // after the first thread with the same id is running it
            if (Interlocked.Exchange(ref this.timedOutId, 1) == 1)
            {
                onConsole?.Invoke("SOLNOTECPolling->timedOut() ignored re-entry");

                return;
            }

            try
            {
                this.onConsole?.Invoke($"SOLNOTECPolling->timedOut()->onTimedout()");

                this.onTimedout?.Invoke();
            }
            catch (Exception ex)
            {
                this.onException?.Invoke($"SOLNOTECPolling->timedOut()", ex);
            }
            finally
            {
                Volatile.Write(ref this.timedOutId, 0);
            }
        }

        #endregion
    }
}

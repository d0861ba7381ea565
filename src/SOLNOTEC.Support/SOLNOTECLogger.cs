using System;
using System.Threading;

namespace SOLNOTEC.Support
{
    /// <summary>
    /// Console lines queued to a background writer, so that tracing never blocks the caller.
    /// </summary>
    public class SOLNOTECLogger
    {
        #region Delegates

        /// <summary>Output sink, called on the writer thread.</summary>
        public Action<string> displayMessage;

        #endregion

        #region Private Members

        private readonly object _lock = new object();
        private PCQueue<string> queue;

        #endregion

        #region Public Methods

        /// <summary>Inert until Start.</summary>
        public SOLNOTECLogger()
        {
        }

        /// <summary>Starts the background writer; does nothing when it runs already.</summary>
        public void Start()
        {
            lock (_lock)
            {
                if (queue != null) return;
                queue = new PCQueue<string>("SOLNOTECLogger", ThreadPriority.BelowNormal, 1000);
                queue.onDequeued = display;
            }
        }

        /// <summary>Stops the writer after draining what is queued (bounded wait); later lines are dropped.</summary>
        public void Stop()
        {
            PCQueue<string> stopping;
            lock (_lock) { stopping = queue; queue = null; }
            stopping?.Dispose();
        }

        /// <summary>Queues the line; dropped while stopped or when the queue is full.</summary>
        public void Log(string content)
        {
            queue?.TryEnqueue(content);
        }

        #endregion

        #region Private Methods

        private void display(string content)
        {
            displayMessage?.Invoke(content);
        }

        #endregion
    }
}

using System;

namespace SOLNOTEC.Support
{
    /// <summary>
    /// Watches one flag file (a relative folder under SOLNOTECFile.Root and a file name) by polling.
    /// </summary>
    public class SOLNOTECFileFlag : IDisposable
    {
        #region Delegates

        /// <summary>Raised with the new isSet when the file appears or disappears.</summary>
        public Action<bool> onChanged;
        /// <summary>Exception hook.</summary>
        public Action<string, Exception> onException;

        #endregion

        #region Private Members

        private const double cPollSeconds = 1;

        private readonly object _lock = new object();
        private readonly string folder;
        private readonly string name;
        private SOLNOTECTimer timer;

        #endregion

        #region Public Methods

        /// <summary>The flag file name in the folder (relative, back-slashes).</summary>
        public SOLNOTECFileFlag(string folder, string name)
        {
            this.folder = folder;
            this.name = name;
        }

        /// <summary>Whether the flag file exists (as of the last poll).</summary>
        public bool isSet { get; private set; }

        /// <summary>Reads the state now (a file present at start counts as a change) and polls it every second.</summary>
        public void Start()
        {
            lock (_lock)
            {
                if (timer != null) return;
                timer = new SOLNOTECTimer(poll, cPollSeconds, true);
            }
            poll();
        }

        /// <summary>Stops polling.</summary>
        public void Dispose()
        {
            lock (_lock)
            {
                timer?.Dispose();
                timer = null;
            }
        }

        #endregion

        #region Private Methods

        private void poll()
        {
            lock (_lock)
            {
                bool state;
                try { state = SOLNOTECFile.Exists(folder, name); }
                catch (Exception ex) { onException?.Invoke("SOLNOTECFileFlag->poll()", ex); return; }

                if (state == isSet) return;
                isSet = state;
                onChanged?.Invoke(state);
            }
        }

        #endregion
    }
}

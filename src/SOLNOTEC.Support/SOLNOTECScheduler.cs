using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace SOLNOTEC.Support
{
    public class SOLNOTECScheduleEvent
    {
        #region Properties

        public string name;
        public DateTime datetime;

        #endregion
    }

    public class SOLNOTECScheduler : IDisposable
    {
        #region Delegates

        public Action<string> onConsole;
        public Action<string, Exception> onException;
        public Action<DateTime> onEventTriggered;
        public Action<SOLNOTECScheduleEvent> onEventFired;
        public Action<SOLNOTECScheduleEvent> onEventMissed;
        public Action<TimeSpan> onClockChanged;

        #endregion

        #region Private Members

        private Timer timer;
        private bool isRunning;
        private bool isDisposed;
        /// <summary>
        /// Increments whenever the pending set changes (clear / start / reset / dispose). A
        /// triggered walk snapshots this at start and, if it changed, the walk stops
        /// instead of acting on a pending set the caller rebuilt.
        /// </summary>
        private int generation;

        private static readonly TimeSpan maxArmDelay = TimeSpan.FromSeconds(30);
        // a clock jump larger than this is reported as a clock change
        private static readonly TimeSpan clockJumpThreshold = TimeSpan.FromMinutes(2);

        private readonly object _lock = new object();
        // both lists hold UTC instants, sorted ascending
        private readonly List<SOLNOTECScheduleEvent> pending = new List<SOLNOTECScheduleEvent>();
        private readonly List<SOLNOTECScheduleEvent> armed = new List<SOLNOTECScheduleEvent>();
        // monotonic reference used to detect steps of the wall clock
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();
        private DateTime lastReading; // last known UTC instant
        private TimeSpan lastElapsed; // stopwatch value at lastReading

        #endregion

        #region Public Methods

        /// <summary>
        /// Remove all scheduled events and stop the running timer. Safe to call even
        /// before the first Start() (never throws on a null timer).
        /// </summary>
        public void scheduleClear()
        {
            this.onConsole?.Invoke("SOLNOTECScheduler->scheduleClear()");

            lock (this._lock)
            {
                this.pending.Clear();
                this.armed.Clear();
                this.isRunning = false;
                this.generation++;

                this.timer?.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Soft reset: drop scheduled events and disarm the timer while the
        /// scheduler stays in its running state.
        /// </summary>
        public void scheduleReset()
        {
            onConsole?.Invoke("SOLNOTECScheduler->scheduleReset()");
            try
            {
                lock (_lock)
                {
                    if (isDisposed)
                        return;

                    pending.Clear();
                    armed.Clear();
                    generation++; // invalidate any in-flight armed-arrival walk
                    cyArmTimer();
                }
            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTECScheduler->scheduleReset()", e);
            }
        }

        /// <summary>
        /// Add an event. When the scheduler is running, an event whose time has already
        /// passed is logged and kept pending but not armed; otherwise it is armed and the
        /// next alarm is recomputed.
        /// </summary>
        public void scheduleEvent(string name, DateTime datetime)
        {
            onConsole?.Invoke($"SOLNOTECScheduler->scheduleEvent({name}, {datetime})");

            try
            {
                lock (this._lock)
                {
                    if (isDisposed)
                        return;

                    var ev = new SOLNOTECScheduleEvent { name = name, datetime = datetime };
                    cyInsert(pending, ev);

                    if (!this.isRunning)
                        return;

                    if (cyUtc(datetime) <= DateTime.UtcNow)
                    {
                        onConsole?.Invoke($"SOLNOTECScheduler->scheduleEvent(): {name} is in the past when running; it will be skipped until the next clock change");
                        return;
                    }

                    cyInsert(armed, ev);
                    this.cyArmTimer();
                }
            }
            catch (Exception e)
            {
                this.onException?.Invoke($"SOLNOTECScheduler->scheduleEvent()", e);
            }
        }

        /// <summary>
        /// Arm the local timer for the pending events. Events that already passed
        /// are skipped and only counted. A timer eagerly armed by scheduleEvent is
        /// recomputed against the final pending set here.
        /// </summary>
        public void scheduleStart()
        {
            try
            {
                lock (this._lock)
                {
                    if (isDisposed)
                        return;

                    this.generation++;
                    this.armed.Clear();

                    var nowUtc = DateTime.UtcNow;
                    var skippedCount = 0; // missed events: counted only, never executed

                    foreach (var ev in this.pending)
                    {
                        if (cyUtc(ev.datetime) > nowUtc)
                            this.armed.Add(ev);
                        else
                            skippedCount++;
                    }

                    // anchor the clock reference so later alarms can detect a clock jump
                    this.cyPrimeClock(nowUtc);

                    onConsole?.Invoke($"SOLNOTECScheduler->scheduleStart() started with {this.armed.Count} scheduled events and {skippedCount} missed");

                    this.isRunning = true;

                    if (this.timer == null)
                        this.timer = new Timer(cyAlarm, null, Timeout.Infinite, Timeout.Infinite);

                    cyArmTimer();
                }
            }
            catch (Exception e)
            {
                this.onException?.Invoke($"SOLNOTECScheduler->scheduleStart()", e);
            }
        }

        /// <summary>
        /// Idempotent kill switch: cancels the timer and guarantees no further
        /// callbacks or events afterwards.
        /// </summary>
        public void Dispose()
        {
            try
            {
                onConsole?.Invoke("SOLNOTECScheduler->Dispose()");

                lock (this._lock)
                {
                    if (this.isDisposed)
                        return;

                    this.isDisposed = true;
                    this.isRunning = false;
                    this.generation++;
                    this.timer?.Dispose();
                    this.timer = null;
                }
            }
            catch (Exception)
            {
                // never throws
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called with _lock held. Arms the timer to the next armed event's instant, or cancels it if there is none.
        /// </summary>
        private void cyArmTimer()
        {
            if (this.timer == null)
                return;

            if (this.armed.Count == 0)
            {
                this.timer.Change(Timeout.Infinite, Timeout.Infinite);
                onConsole?.Invoke("SOLNOTECScheduler->cyArmTimer(): nothing armed");
                return;
            }

            var delta = cyUtc(this.armed[0].datetime) - DateTime.UtcNow;

            // a past/overdue event targets now; a far-off instant is re-armed later by the alarm itself
            if (delta < TimeSpan.Zero)
                delta = TimeSpan.Zero;

            if ( delta > maxArmDelay )
                delta = maxArmDelay;

            this.timer.Change(delta, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Alarm handler: drain every armed event at or before "now", fire the
        /// survivors, report missed events and a big clock jump, and arm the next.
        /// </summary>
        private void cyAlarm(object state)
        {
            try
            {
                List<SOLNOTECScheduleEvent> fired = null;
                List<SOLNOTECScheduleEvent> missed = null;
                TimeSpan jump = TimeSpan.Zero;
                int gen;

                lock (this._lock)
                {
                    if (this.isDisposed || !this.isRunning)
                        return;

                    gen = generation;

                    var nowUtc = DateTime.UtcNow;
                    var expectedUtc = this.lastReading + (this.stopwatch.Elapsed - this.lastElapsed);

                    // re-anchor after every tick, never compare itd to itself
                    this.cyPrimeClock(nowUtc);

                    // a jump >= the threshold (either direction) means the time was stepped
                    if ((nowUtc - expectedUtc > clockJumpThreshold) || (expectedUtc - nowUtc > clockJumpThreshold))
                        jump = nowUtc - expectedUtc;

                    while (this.armed.Count > 0 && cyUtc(this.armed[0].datetime) <= nowUtc)
                    {
                        var ev = this.armed[0];
                        var evUtc = cyUtc(ev.datetime);
                        this.armed.RemoveAt(0);

                        // Stale only when the event lies after the expected clock reading
                        // and is more than the jump threshold overdue; any other event runs.
                        if (evUtc > expectedUtc && nowUtc - evUtc > clockJumpThreshold)
                        {
                            onConsole?.Invoke($"SOLNOTECScheduler->cyAlarm(): {ev.name} at {ev.datetime} is overdue and stale, skipped");

                            if (missed == null)
                                missed = new List<SOLNOTECScheduleEvent>();

                            missed.Add(ev);
                        }
                        else
                        {
                            if (fired == null)
                                fired = new List<SOLNOTECScheduleEvent>();

                            fired.Add(ev);
                        }
                    }
                }

                // fired events first, outside the lock, cancelled if the
                // pending set changed meanwhile; missed events are reported afterwards
                if (fired != null)
                {
                    foreach (var ev in fired)
                    {
                        if (gen != Volatile.Read(ref this.generation))
                            break;

                        this.cyTrigger(ev);
                    }
                }

                if (missed != null)
                {
                    foreach (var ev in missed)
                    {
                        if (gen != Volatile.Read(ref this.generation))
                            break;

                        try
                        {
                            this.onEventMissed?.Invoke(ev);
                        }
                        catch (Exception e)
                        {
                            this.onException?.Invoke($"SOLNOTECScheduler->cyAlarm()->onEventMissed({ev.name})", e);
                        }
                    }
                }

                if (jump != TimeSpan.Zero)
                {
                    onConsole?.Invoke($"SOLNOTECScheduler->cyAlarm(): clock jump {jump}");
                    try
                    {
                        this.onClockChanged?.Invoke(jump);
                    }
                    catch (Exception e)
                    {
                        this.onException?.Invoke($"SOLNOTECScheduler->cyAlarm()->onClockChanged", e);
                    }
                }

                lock (this._lock)
                {
                    if (!this.isDisposed && this.isRunning && gen == this.generation)
                        this.cyArmTimer();
                }
            }
            catch (Exception e)
            {
                this.onException?.Invoke($"SOLNOTECScheduler->cyAlarm()", e);
            }
        }

        /// <summary>
        /// Fire one event. Guaranteed delegate order: onEventTriggered first, then onEventFired.
        /// Each delegate is wrapped so one subscriber's exception can neither break the
        /// other nor the scheduler.
        /// </summary>
        private void cyTrigger(SOLNOTECScheduleEvent ev)
        {
            this.onConsole?.Invoke($"SOLNOTECScheduler->cyTrigger(): {ev.name} at {ev.datetime}");

            var local = ev.datetime;

            try
            {
                this.onEventTriggered?.Invoke(new DateTime(local.Year, local.Month, local.Day, local.Hour, local.Minute, 0, local.Kind));
            }
            catch (Exception e)
            {
                this.onException?.Invoke($"SOLNOTECScheduler->cyTrigger()->onEventTriggered({ev.name})", e);
            }

            try
            {
                this.onEventFired?.Invoke(ev);
            }
            catch (Exception e)
            {
                this.onException?.Invoke($"SOLNOTECScheduler->cyTrigger()->onEventFired({ev.name})", e);
            }
        }

        /// <summary>
        /// Insert keeping the list sorted ascending, after any equal instants.
        /// </summary>
        private static void cyInsert(List<SOLNOTECScheduleEvent> list, SOLNOTECScheduleEvent ev)
        {
            var utc = cyUtc(ev.datetime);
            var idx = list.Count;

            while (idx > 0 && cyUtc(list[idx - 1].datetime) > utc)
                idx--;

            list.Insert(idx, ev);
        }

        /// <summary>
        /// Anchor the given UTC instant to the local stopwatch.
        /// </summary>
        private void cyPrimeClock(DateTime utc)
        {
            this.lastReading = utc;
            this.lastElapsed = this.stopwatch.Elapsed;
        }

        /// <summary>
        /// Everything internal runs on UTC; local-kind dates are converted once here.
        /// </summary>
        private static DateTime cyUtc(DateTime value)
        {
            return (value.Kind == DateTimeKind.Utc) ? value : value.ToUniversalTime();
        }
        #endregion
    }
}

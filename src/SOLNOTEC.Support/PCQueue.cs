/*
 * Runs one background consumer thread that takes items from a bounded blocking collection and
 * hands each, in insertion order, to onDequeued. Producers call Enqueue, which blocks while the
 * queue is full, or TryEnqueue, which returns false at once. An exception from onDequeued is
 * reported through onException and the loop moves on to the next item. Stop completes adding, so
 * already queued items are still delivered before the thread ends. Dispose stops the queue, then
 * disposes the collection. Assign the callbacks before enqueuing, because the consumer starts in
 * the constructor and an item taken while onDequeued is null is dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace SOLNOTEC.Support
{
    public class PCQueue<T> : IDisposable
    {
        public Action<T> onDequeued;
        public Action<string> onConsole;
        public Action<string, Exception> onException;

        private string name;
        private Thread thread;
        private BlockingCollection<T> queue;

        public PCQueue(string name, ThreadPriority priority = ThreadPriority.Normal, int max = 100)
        {
            this.setName(name);

            // With the default max of 100, a 101st Enqueue blocks until the consumer takes one
            // item.
            this.setQueue(new BlockingCollection<T>(max));

            this.setThread(new Thread(this.consume)
            {
                IsBackground = true, // allow the process to end normally
                Priority = priority
            });

            this.getThread().Start();
        }

        private string getName() { return this.name; }
        private void setName(string b) { this.name = b; }
        private Thread getThread() { return this.thread; }
        private void setThread(Thread b) { this.thread = b; }
        private BlockingCollection<T> getQueue() { return this.queue; }
        private void setQueue(BlockingCollection<T> b) { this.queue = b; }

        public void Stop()
        {
            try
            {
                // A second Stop returns here without waiting again.
                if (this.getQueue().IsAddingCompleted)
                    return;

                this.getQueue().CompleteAdding();

                // if invoked from the consumer thread itself, it returns on its own
                if (Thread.CurrentThread != this.getThread())
                    this.getThread()?.Join(1000); // bounded: a blocked callback should not hang the caller
            }
            catch (Exception)
            {
                // best effort
            }
        }

        public void Clear()
        {
            try
            {
                // Queued items are discarded undelivered; a zero timeout makes TryTake return
                // false once empty, ending the loop.
                while (this.getQueue().TryTake(out _, 0)) { }
            }
            catch (Exception e)
            {
                this.onException?.Invoke($"PCQueue[{this.getName()}]->Clear()", e);
            }
        }

        public void Enqueue(T item)
        {
            try
            {
                // The log is written before Add, so an item dropped after Stop still appears as
                // enqueued.
                this.onConsole?.Invoke(
                    $"PCQueue[{this.getName()}]->Enqueue({item})");

                // This blocks while full; once adding is completed it throws
                // InvalidOperationException, which the first handler swallows.
                this.getQueue().Add(item);
            }
            catch (InvalidOperationException)
            {
                // stopped queue: intentionally dropped
            }
            catch (Exception e)
            {
                this.onException?.Invoke($"PCQueue[{this.getName()}]->Enqueue()", e);
            }
        }

        public bool TryEnqueue(T item)
        {
            try
            {
                // A full queue returns false here without logging.
                if (!this.getQueue().TryAdd(item, 0))
                    return false;

                this.onConsole?.Invoke(
                    $"PCQueue[{this.getName()}]->Enqueue({item})");

                return true;
            }
            catch (InvalidOperationException)
            {
                // stopped queue: intentionally dropped
                return false;
            }
            catch (Exception e)
            {
                this.onException?.Invoke($"PCQueue[{this.getName()}]->TryEnqueue()", e);
                return false;
            }
        }

        private void consume()
        {
            this.onConsole?.Invoke($"PCQueue[{this.getName()}]->Starting");

            try
            {
                // This waits while empty and finishes once adding is completed and every remaining
                // item is taken.
                foreach (T item in this.getQueue().GetConsumingEnumerable())
                {
                    try
                    {
                        this.onDequeued?.Invoke(item);
                    }
                    catch (Exception e)
                    {
                        this.onException?.Invoke($"PCQueue[{this.getName()}]->onDequeued", e);
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                // queue disposed from outside while consuming
            }
            catch (Exception e)
            {
                this.onException?.Invoke($"PCQueue[{this.getName()}]->Dequeue", e);
            }

            this.onConsole?.Invoke($"PCQueue[{this.getName()}]->Stopping");
        }

        public void Dispose()
        {
            try
            {
                this.Stop();
                // If the consumer is still busy after Stop's one-second wait, its next take can
                // throw ObjectDisposedException, which consume catches.
                this.getQueue().Dispose();
            }
            catch (Exception)
            {
                // never throws
            }
        }
    }
}

// Stand-in for the grid's older managed client (Sydavan.Client): a small thread pool that runs the
// most recently queued work first (the object browser fetches what the user scrolled to last).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Sydavan.Client
{
    public delegate void LifoThreadPoolCallback(object state);

    public sealed class LifoThreadPool<T> : IDisposable
    {
        private readonly Stack<Action> _work = new Stack<Action>();
        private readonly List<Thread> _threads = new List<Thread>();
        private bool _disposed;

        public LifoThreadPool() : this(4) { }

        public LifoThreadPool(int threads)
        {
            for (int i = 0; i < threads; i++)
            {
                var t = new Thread(Run) { IsBackground = true };
                _threads.Add(t);
                t.Start();
            }
        }

        public void PushWorkItem(T item, LifoThreadPoolCallback callback, object state)
        {
            lock (_work)
            {
                _work.Push(() => callback(state));
                Monitor.Pulse(_work);
            }
        }

        private void Run()
        {
            while (true)
            {
                Action a;
                lock (_work)
                {
                    while (_work.Count == 0 && !_disposed) Monitor.Wait(_work);
                    if (_disposed) return;
                    a = _work.Pop();
                }
                try { a(); } catch (Exception) { }
            }
        }

        public void Dispose()
        {
            lock (_work)
            {
                _disposed = true;
                Monitor.PulseAll(_work);
            }
        }
    }
}

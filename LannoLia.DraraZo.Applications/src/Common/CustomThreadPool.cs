using System;
using System.Collections.Concurrent;
using System.Threading;

namespace LannoLia.DraraZo.Applications.Common
{
    public delegate void UserTask();

    /// <summary>
    /// How a queued task ended; handed to its callback.
    /// </summary>
    public class TaskStatus
    {
        public bool Success { get; set; }

        public Exception InnerException { get; set; }
    }

    /// <summary>
    /// A pool of background threads that run queued tasks in order of arrival. Each task's
    /// callback runs on the same thread right after the task, also when the task failed. The pool
    /// starts with minThreads threads and adds one, up to maxThreads, whenever a task arrives while
    /// all are busy; at most maxQueueLength tasks wait, and a caller blocks beyond that.
    /// </summary>
    public class CustomThreadPool
    {
        private readonly BlockingCollection<Tuple<UserTask, Action<TaskStatus>>> _queue;
        private readonly int _maxThreads;
        private int _threads;
        private int _busy;

        public CustomThreadPool() : this(int.MaxValue)
        {
        }

        public CustomThreadPool(int maxQueueLength) : this(maxQueueLength, 1, 1)
        {
        }

        public CustomThreadPool(int maxQueueLength, int maxThreads, int minThreads)
        {
            _queue = new BlockingCollection<Tuple<UserTask, Action<TaskStatus>>>(maxQueueLength);
            _maxThreads = Math.Max(1, maxThreads);
            for (int i = 0; i < Math.Min(Math.Max(1, minThreads), _maxThreads); i++)
            {
                StartThread();
            }
        }

        public void QueueUserTask(UserTask task, Action<TaskStatus> callback)
        {
            lock (_queue)
            {
                if (_busy >= _threads && _threads < _maxThreads)
                {
                    StartThread();
                }
            }
            _queue.Add(Tuple.Create(task, callback));
        }

        private void StartThread()
        {
            _threads++;
            new Thread(Work) { IsBackground = true, Name = "CustomThreadPool" }.Start();
        }

        private void Work()
        {
            foreach (var item in _queue.GetConsumingEnumerable())
            {
                Interlocked.Increment(ref _busy);
                var status = new TaskStatus { Success = true };
                try
                {
                    item.Item1();
                }
                catch (Exception ex)
                {
                    status.Success = false;
                    status.InnerException = ex;
                    EventLogs.WriteLog(ex, ELS.NetServices);
                }
                try
                {
                    if (item.Item2 != null)
                    {
                        item.Item2(status);
                    }
                }
                catch (Exception ex)
                {
                    EventLogs.WriteLog(ex, ELS.NetServices);
                }
                Interlocked.Decrement(ref _busy);
            }
        }
    }
}

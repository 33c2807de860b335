using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ThreeGPPEngine.Tasks
{
    public abstract class Task : IDisposable
    {
        protected int id;

        static protected List<Task> instances = new List<Task>();
        static public Task GetInstanceByThreadID()
        {
            foreach (Task task in instances)
            {
                if (task.ManagedThreadId == Thread.CurrentThread.ManagedThreadId)
                    return task;
            }
            return null;
        }

        public int GetID()
        {
            return id;
        }

        public  int instance { get;  protected set; }

        /* Message Handling */
        EventWaitHandle _whandle = new AutoResetEvent(false);
        readonly object _taskQLocker = new object();
        Queue<TaskMessage.MessageBase> task_q = new Queue<TaskMessage.MessageBase>();

        public void TaskQPost(TaskMessage.MessageBase msg)
        {
            lock (_taskQLocker)
            {
                task_q.Enqueue(msg);

                if (_whandleSet)
                {
                    _whandleSet = false;        // set to false to prevent signalling again
                                                // this avoids calling _whandle.Set ONCE after another.
                                                // Setting _while to true doesn't prevent called again
                                                // amd again by the senders.
                    _whandle.Set();             // this function will set the _whandle object to makesure
                }                               // _task.TaskQPend waiting at _whandle.WaitingOne releases from WAIT
                                                // and continue to process the next in queue

            }
        }

        private bool _whandleSet = false;
        public TaskMessage.MessageBase TaskQPend(int timeout_msec)
        {
            TaskMessage.MessageBase message = null;

            bool endWait = true;

            while (true)           // keep WAITING if no message in queue (can be spurrious i.e. _whandle being Signaled by anybody)
            {
                lock (_taskQLocker)
                {
                    if (task_q.Count > 0)
                    {
                        message = task_q.Dequeue();
                    }
                    _whandleSet = ((null == message) && endWait);
                }
                
                if ((message != null) || !endWait)
                    break;

                if (timeout_msec > 0)
                    _whandle.WaitOne(timeout_msec);
                else
                    _whandle.WaitOne();         // WAITING 
                
                // once signaled try again now

                endWait = false;
            }
            return message;
        }
        protected void NotifyThreadStatus(string threadName, int instance, string status)
        {
            EventLoop.Notification.Fire(new NotificationMessage.ThreadOnUpdate { ThreadID = Thread.CurrentThread.ManagedThreadId, Name = threadName, Instance = instance, Status = status });
        }
        /* TASK */
        public Task(bool autostart = false)
        {
            task_q = new Queue<TaskMessage.MessageBase>();
            if (autostart)
                this.Start();
        }

        Thread _worker;

        public abstract void Main();

        /* background thread */
        public void Start()
        {
            if (_worker == null || !_worker.IsAlive)
            {
                _worker = new Thread(Main);
                _worker.IsBackground = true;
                _worker.Start();
            }
        }

        public void TaskSuspend(int timeout_msec)
        {
            timeout_msec = Math.Max(1, timeout_msec);
            _whandle.WaitOne(timeout_msec);
        }

        public int ManagedThreadId
        {
            get
            {
                if (_worker == null)
                    return 0;
                else
                    return _worker.ManagedThreadId;
            }
        }


        private void ExitThread()
        {
            /// Dispose calls this function to exit MAIN which is waiting for message in WAIT
            /// So we need to resume this current thread by posting an TERMINATE message to this thread
            /// so WHILE loop can start again
            TaskQPost(new TaskMessage.AppExit(0, 0, null));
        }

        public virtual void Dispose()
        {
            ExitThread();
            if (_worker != null)
                _worker.Join();
            _whandle.Close();
        }

    }
}

// Stand-in for the maker's TorviTroCommon task base: a background thread that calls PreparedTask
// once, then ExecuteTask in a loop (timing each call for TaskExecutedWatch) until stopped, then
// CleanTask.
using System.Diagnostics;
using System.Threading;

namespace TorviTroCommon.Common.Threads
{
    public abstract class ServiceTaskAdapter
    {
        private Thread _thread;
        private volatile bool _running;

        public virtual int PreparedTask() => 0;

        public virtual void ExecuteTask()
        {
        }

        public virtual int CleanTask() => 0;

        public virtual void TaskExecutedWatch(Stopwatch watch)
        {
        }

        public virtual string GetTaskName() => GetType().Name;

        public virtual void SetTaskName(string taskName)
        {
        }

        public void Start()
        {
            if (_running) return;
            _running = true;
            _thread = new Thread(Run) { IsBackground = true, Name = GetTaskName() };
            _thread.Start();
        }

        public void Stop()
        {
            _running = false;
            _thread?.Join(10000);
        }

        private void Run()
        {
            PreparedTask();
            while (_running)
            {
                var watch = Stopwatch.StartNew();
                ExecuteTask();
                watch.Stop();
                TaskExecutedWatch(watch);
            }
            CleanTask();
        }
    }
}

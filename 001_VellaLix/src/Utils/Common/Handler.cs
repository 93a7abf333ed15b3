using System;
using System.Collections.Concurrent;
using System.Threading;

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// One named worker thread that runs the posted actions one after another, in the order they
    /// were posted. shutdown lets the actions already posted finish and refuses new ones.
    /// </summary>
    public class Handler
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(Handler).Name);
        private BlockingCollection<Action> mActions = new BlockingCollection<Action>();

        public Handler(string threadName)
        {
            Thread thread = new Thread(run);
            thread.Name = threadName;
            thread.IsBackground = true;
            thread.Start();
        }

        public void postAction(Action action)
        {
            if (!mActions.IsAddingCompleted)
            {
                mActions.Add(action);
            }
        }

        public void shutdown()
        {
            mActions.CompleteAdding();
        }

        private void run()
        {
            foreach (Action action in mActions.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    log.Error(Thread.CurrentThread.Name + " action failed: " + e);
                }
            }
        }
    }
}

// Stand-in for the TestStand synchronization server (type library TSSyncLib): named queues inside
// this process. A queue exists once something (a test harness) has created it.
using System.Collections.Generic;
using System.Threading;

namespace TSSyncLib
{
    public enum FullQueueOption
    {
        OverwriteFirst
    }

    public enum WaitResult
    {
        Success
    }

    public enum EnqueueResult
    {
        Success
    }

    public interface IQueue
    {
        void Enqueue(bool insertAtFront, FullQueueOption fullQueueOption, object newElement, bool copyElement, int timeout,
            object sequenceContext, bool processWindowsMessages, out WaitResult waitResult, out EnqueueResult enqueueResult);

        object Dequeue(int millisecondTimeout);
    }

    public interface ISyncManager
    {
        IQueue GetQueue(string name);

        IQueue CreateQueue(string name);
    }

    internal class SyncManager : ISyncManager
    {
        internal static readonly SyncManager Instance = new SyncManager();

        private readonly Dictionary<string, SyncQueue> mQueues = new Dictionary<string, SyncQueue>();

        public IQueue GetQueue(string name)
        {
            lock (mQueues)
            {
                SyncQueue queue;
                return mQueues.TryGetValue(name, out queue) ? queue : null;
            }
        }

        public IQueue CreateQueue(string name)
        {
            lock (mQueues)
            {
                return GetQueue(name) ?? (mQueues[name] = new SyncQueue());
            }
        }
    }

    internal class SyncQueue : IQueue
    {
        private readonly LinkedList<object> mElements = new LinkedList<object>();

        /// <summary>
        /// Only insertAtFront is read: the queue has no size limit, never waits for timeout and
        /// stores the element itself even when copyElement is set, where a TestStand queue can fill
        /// up, block and copy the element.
        /// </summary>
        public void Enqueue(bool insertAtFront, FullQueueOption fullQueueOption, object newElement, bool copyElement, int timeout,
            object sequenceContext, bool processWindowsMessages, out WaitResult waitResult, out EnqueueResult enqueueResult)
        {
            lock (mElements)
            {
                if (insertAtFront)
                {
                    mElements.AddFirst(newElement);
                }
                else
                {
                    mElements.AddLast(newElement);
                }
                Monitor.PulseAll(mElements);
            }
            waitResult = WaitResult.Success;
            enqueueResult = EnqueueResult.Success;
        }

        public object Dequeue(int millisecondTimeout)
        {
            lock (mElements)
            {
                if (mElements.Count == 0 && !Monitor.Wait(mElements, millisecondTimeout))
                {
                    return null;
                }
                var element = mElements.First.Value;
                mElements.RemoveFirst();
                return element;
            }
        }
    }
}

/*
 * Loads two TestStand sequence files on a separate thread that the constructor starts, and keeps
 * references to them until Dispose releases them through the same engine. Initialize and Dispose
 * share one lock. Disposal therefore waits for a load that is in progress, and a load that takes
 * the lock after disposal does nothing. mInitialized is written only after both file fields are
 * assigned, with a memory barrier between them, so a thread that sees it true also sees both
 * files.
 */
using System;
using System.Linq;
using System.Threading;
using NationalInstruments.TestStand.Interop.API;

namespace ResultProcessingTool
{
    internal sealed class AsyncModelSequencesCache : IDisposable
    {
        /// <summary>
        /// Option flags passed unchanged to both GetSequenceFileEx calls.
        /// </summary>
        private const Int32 GetSequenceFileFlags = 107;

        private Boolean mDisposed = false;
        private Boolean mInitialized = false;
        private Engine mEngine = null;
        private SequenceFile mModelSupportFile = null;
        private SequenceFile mOfflineResultsGeneratorFile = null;

        private Object mInitializationLock = new Object();

        public AsyncModelSequencesCache(Engine engine)
        {
            if (engine == null)
            {
                throw new ArgumentNullException();
            }

            mEngine = engine;
            // The constructor returns without waiting for the engine to open the files.
            Thread initThread = new Thread(this.Initialize);
            initThread.Start();
        }

        private void Initialize()
        {
            // The check is repeated under the lock because another call may have finished the
            // load, or Dispose may have run, while this thread waited.
            if (!mInitialized)
            {
                lock (mInitializationLock)
                {
                    if (!mInitialized && !mDisposed)
                    {
                        mModelSupportFile = mEngine.GetSequenceFileEx("ModelSupport.seq", 
                            GetSequenceFileFlags, 
                            TypeConflictHandlerTypes.ConflictHandler_Prompt);

                        mOfflineResultsGeneratorFile = mEngine.GetSequenceFileEx("NI_OfflineResultsGenerator.seq", 
                            GetSequenceFileFlags,
                            TypeConflictHandlerTypes.ConflictHandler_Prompt);

                        // keep the compiler from reordering
                        Thread.MemoryBarrier();
                        mInitialized = true;
                    }
                }
            }
        }

        /// <summary>
        /// Each release has its own try block, so a failure on the first file still lets the second
        /// be released; exceptions are discarded. isDisposing is not read. Setting mDisposed makes
        /// later calls return early and stops a later Initialize from loading.
        /// </summary>
        private void Dispose(Boolean isDisposing)
        {
            if (mDisposed)
                return;

            try
            {
                if (mModelSupportFile != null)
                {
                    mEngine.ReleaseSequenceFileEx(mModelSupportFile, 0);
                }

                mModelSupportFile = null;
            }
            catch (Exception)
            {
            }

            try
            {
                if (mOfflineResultsGeneratorFile != null)
                {
                    mEngine.ReleaseSequenceFileEx(mOfflineResultsGeneratorFile, 0);
                }

                mOfflineResultsGeneratorFile = null;
            }
            catch (Exception)
            {
            }

            mDisposed = true;
        }

        public void Dispose()
        {
            // Taking the initialization lock means files opened by a running Initialize are
            // assigned before they are released here.
            lock (mInitializationLock)
            {
                Dispose(true);
            }
            GC.SuppressFinalize(this);
        }
    }
}

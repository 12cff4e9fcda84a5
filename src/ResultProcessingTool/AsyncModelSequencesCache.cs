using System;
using System.Linq;
using System.Threading;
using NationalInstruments.TestStand.Interop.API;

namespace ResultProcessingTool
{
    internal sealed class AsyncModelSequencesCache : IDisposable
    {
        private const Int32 GetSequenceFileFlags = 107;

        private Boolean alreadyDisposed = false;
        private Boolean initialized = false;
        private Engine mEngine = null;
        private SequenceFile mModelSupportFile = null;
        private SequenceFile niResultSerializerFile = null;

        private Object InitializationLock = new Object();

        public AsyncModelSequencesCache(Engine engine)
        {
            if (engine == null)
            {
                throw new ArgumentNullException();
            }

            mEngine = engine;
            Thread initThread = new Thread(this.Initialize);
            initThread.Start();
        }

        private void Initialize()
        {
            if (!initialized)
            {
                lock (InitializationLock)
                {
                    if (!initialized)
                    {
                        mModelSupportFile = mEngine.GetSequenceFileEx("ModelSupport.seq", 
                            GetSequenceFileFlags, 
                            TypeConflictHandlerTypes.ConflictHandler_Prompt);

                        niResultSerializerFile = mEngine.GetSequenceFileEx("NI_OfflineResultsGenerator.seq", 
                            GetSequenceFileFlags,
                            TypeConflictHandlerTypes.ConflictHandler_Prompt);

                        // keep the compiler from reordering
                        Thread.MemoryBarrier();
                        initialized = true;
                    }
                }
            }
        }

        private void Dispose(Boolean isDisposing)
        {
            if (alreadyDisposed)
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
                if (niResultSerializerFile != null)
                {
                    mEngine.ReleaseSequenceFileEx(niResultSerializerFile, 0);
                }

                niResultSerializerFile = null;
            }
            catch (Exception)
            {
            }

            alreadyDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

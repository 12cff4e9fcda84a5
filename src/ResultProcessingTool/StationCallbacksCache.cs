/*
 * Loads the user and National Instruments station callbacks sequence files through the TestStand
 * engine when constructed, and holds them until Dispose releases each loaded one back to that
 * engine. A file that fails to load leaves its field null, which disposal then skips. Callers
 * should dispose the cache so the engine's references are released.
 */
using System;
using NationalInstruments.TestStand.Interop.API;

namespace ResultProcessingTool
{
    internal class StationCallbacksCache : IDisposable
    {
        private SequenceFile mUserStationCallbacksFile = null;
        private SequenceFile mNIStationCallbacksFile = null;
        private Engine mEngine = null;
        private bool mDisposed;
        public StationCallbacksCache(Engine engine)
        {
            mEngine = engine;
            // Both paths append the same relative location to different engine base directories.
            string userStationCallbacksFilePath = engine.GetTestStandPath(TestStandPaths.TS_UserStationCallbacks) + "\\Callbacks\\Station\\StationCallbacks.seq";
            string niStationCallbacksFilePath = engine.GetTestStandPath(TestStandPaths.TS_NationalInstrumentsStationCallbacks) + "\\Callbacks\\Station\\StationCallbacks.seq";

            try
            {
                // The empty catch leaves this field null when the file is missing or fails to
                // load, so construction never throws here.
                this.mUserStationCallbacksFile = engine.GetSequenceFileEx(userStationCallbacksFilePath, 0, TypeConflictHandlerTypes.ConflictHandler_Prompt);
            }
            catch
            {

            }

            try
            {
                this.mNIStationCallbacksFile = engine.GetSequenceFileEx(niStationCallbacksFilePath, 0, TypeConflictHandlerTypes.ConflictHandler_Prompt);
            }
            catch
            {

            }
            mDisposed = false;

        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The mDisposed flag makes any later call a no-op, so each file is released at most once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (mDisposed == false)
            {
                if (disposing == true)
                {
                    if (mEngine != null)
                    {
                        if (this.mUserStationCallbacksFile != null)
                        {
                            mEngine.ReleaseSequenceFileEx(this.mUserStationCallbacksFile, 0);
                        }
                        if (this.mNIStationCallbacksFile != null)
                        {
                            mEngine.ReleaseSequenceFileEx(this.mNIStationCallbacksFile, 0);
                        }
                    }
                }
                // These fields are cleared even when disposing is false, though no release happens
                // in that case.
                mEngine = null;
                mUserStationCallbacksFile = null;
                mNIStationCallbacksFile = null;
                mDisposed = true;
            }
        }
    }
}

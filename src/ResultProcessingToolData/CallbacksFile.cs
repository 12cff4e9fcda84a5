/*
 * Holds a TestStand engine sequence file loaded for as long as this object keeps it. The
 * constructor first validates the path by loading and releasing the file once, then loads it again
 * and keeps that reference. Release gives the reference back to the engine. A path that fails
 * validation is kept as text only, with nothing loaded.
 */
using System;
using NationalInstruments.TestStand.Interop.API;

namespace ResultProcessingToolData
{
    /// <summary>
    /// The sequence file whose callbacks a profile's processing uses; an empty path means none.
    /// The file stays loaded in the engine until it is released.
    /// </summary>
    public class CallbacksFile
    {
        /// <summary>
        /// The same flags are used for the validating load and the held load, so both load the file
        /// the same way.
        /// </summary>
        private const int GET_SEQUENCE_FILE_FLAGS = 0;

        private readonly Engine mEngine;
        private SequenceFile mSequenceFile;

        public CallbacksFile(Engine engine, string path)
        {
            mEngine = engine;
            // Null becomes empty, so callers can test Path.Length without a null check.
            Path = path ?? "";
            string errorMessage;
            // A path that fails validation does not throw here; mSequenceFile stays null and the
            // error message is discarded.
            if (Path.Length > 0 && ValidateCallbacksFilePath(engine, Path, out errorMessage))
            {
                mSequenceFile = engine.GetSequenceFileEx(Path, GET_SEQUENCE_FILE_FLAGS, TypeConflictHandlerTypes.ConflictHandler_Prompt);
            }
        }

        public string Path { get; private set; }

        /// <summary>
        /// Null or empty counts as valid, meaning no callbacks file. Otherwise the file is loaded
        /// and released at once, and any exception from either call is turned into false plus its
        /// message.
        /// </summary>
        public static bool ValidateCallbacksFilePath(Engine engine, string path, out string errorMessage)
        {
            errorMessage = null;
            if (string.IsNullOrEmpty(path))
            {
                return true;
            }
            try
            {
                var sequenceFile = engine.GetSequenceFileEx(path, GET_SEQUENCE_FILE_FLAGS, TypeConflictHandlerTypes.ConflictHandler_Prompt);
                engine.ReleaseSequenceFileEx(sequenceFile, 0);
                return true;
            }
            catch (Exception exception)
            {
                errorMessage = exception.Message;
                return false;
            }
        }

        internal void Release()
        {
            // Clearing the field makes a second call do nothing, so the engine gets each reference
            // back only once.
            if (mSequenceFile != null)
            {
                mEngine.ReleaseSequenceFileEx(mSequenceFile, 0);
                mSequenceFile = null;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using NationalInstruments.TestStand.Interop.API;

namespace ResultProcessingToolData
{
    /// <summary>
    /// A raw results file (.tsr) of a profile: unprocessed in its inbox, or processed in its outbox
    /// (state Scanning) with the reports that its .info file records.
    /// </summary>
    public class RawResultsFile
    {
        internal RawResultsFile(DeserializationProfile profile, string path, ProcessingState state)
        {
            Profile = profile;
            Path = path;
            ProcessingState = state;
            ID = "";
            Reports = new List<string>();
            FileDate = File.GetLastWriteTime(path);
        }

        internal DeserializationProfile Profile { get; private set; }

        public string Path { get; internal set; }

        public string ID { get; internal set; }

        public int UUTCount { get; internal set; }

        public DateTime FileDate { get; internal set; }

        public ProcessingState ProcessingState { get; internal set; }

        public string ErrorMessage { get; internal set; }

        public IList<string> Reports { get; internal set; }

        /// <summary>The file holds its completion mark: the generator wrote all its data.</summary>
        internal bool Complete { get; private set; }

        /// <summary>Processing was asked for this file alone: it goes even when paused or missing data.</summary>
        internal bool Requested { get; set; }

        public bool TryMoveToOutbox(DeserializationProfile profile)
        {
            return profile.MoveToOutbox(this, new List<string>(), false);
        }

        // Reads the TSR ID, the UUT count and the completion mark. A file that cannot be read counts
        // as complete: its execution then reports what is wrong with it.
        internal void ReadHeader(Engine engine)
        {
            FileDate = File.GetLastWriteTime(Path);
            try
            {
                var file = engine.NewPropertyObjectFile(PropertyObjectFileTypes.FileType_GenericFile);
                file.Path = Path;
                file.ReadFile(TypeConflictHandlerTypes.ConflictHandler_AutoResolve);
                ID = file.Data.GetValString("ID", 0);
                UUTCount = file.Data.Exists("UUTResults", 0) ? file.Data.GetPropertyObject("UUTResults", 0).GetNumElements() : 0;
                Complete = file.Data.Exists("Complete", 0) && file.Data.GetValBoolean("Complete", 0);
            }
            catch (Exception)
            {
                Complete = true;
            }
        }
    }
}

/*
 * Keeps two file sets in step with the disk: unprocessed files from the inbox, keyed by full path,
 * and processed files from the outbox with their .info data. Inspect refreshes both sets, and
 * Schedule then moves files between Waiting, MissingData and Queued. Inspect runs once a second
 * from a timer while the profile is active and the collection has not shut processing down, and
 * also whenever Active changes. Newly queued files go to the collection's Enqueue. A worker then
 * calls TryStartProcessing followed by Process, which runs the generator and moves the file with
 * MoveToOutbox. State changes are reported through the collection's NotifyProfileChanged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NationalInstruments.TestStand.Interop.API;

namespace ResultProcessingToolData
{
    /// <summary>
    /// A profile: an inbox that, while the profile is active, is scanned for raw results files, which
    /// are processed with the profile's result processing configuration and callbacks file and then
    /// moved to the outbox.
    /// </summary>
    public class DeserializationProfile
    {
        #region Private Members

        /// <summary>
        /// Used as both the first delay and the period of the scan timer.
        /// </summary>
        private const int SCAN_INTERVAL_MILLISECONDS = 1000;
        /// <summary>
        /// Passed to the Set calls so that properties missing from the object are created.
        /// </summary>
        private const int INSERT = (int)PropertyOptions.PropOption_InsertIfMissing;

        private readonly Engine mEngine;
        /// <summary>
        /// Guards file state changes, the processed-files dictionary, the scan timer and changes of
        /// mActive.
        /// </summary>
        private readonly object mLock = new object();
        /// <summary>
        /// Lets only one Inspect run at a time; timer ticks skip rather than wait when one is
        /// already running.
        /// </summary>
        private readonly object mInspectLock = new object();
        /// <summary>
        /// Keys are full paths compared ordinally, matching the keys ListResultsFiles returns, so
        /// paths that differ only in case are separate entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, RawResultsFile> mUnprocessedFiles = new ConcurrentDictionary<string, RawResultsFile>(StringComparer.Ordinal);
        /// <summary>
        /// InspectOutbox replaces this dictionary as a whole, and readers get a copy through
        /// ProcessedFiles.
        /// </summary>
        private Dictionary<string, RawResultsFile> mProcessedFiles = new Dictionary<string, RawResultsFile>(StringComparer.Ordinal);
        private Timer mScanTimer;
        /// <summary>
        /// The outbox write time seen at the last outbox inspection; a different value triggers
        /// another one.
        /// </summary>
        private DateTime mOutboxWriteTime;
        private bool mActive;

        #endregion

        public DeserializationProfile(Engine engine, string name, string guid, string inboxDirectory, string outboxDirectory)
        {
            mEngine = engine;
            Name = name;
            // A null or empty guid gets a fresh one, so every profile has a GUID.
            GUID = string.IsNullOrEmpty(guid) ? OfflineProcessingUtilities.NewGUID() : guid;
            InboxDirectory = inboxDirectory;
            OutboxDirectory = outboxDirectory;
            // Starts with an empty callbacks path, for which Process passes the collection's
            // default callbacks file instead.
            CallbacksFile = new CallbacksFile(engine, "");
        }

        #region Properties

        public string Name { get; set; }

        public string GUID { get; internal set; }

        public string InboxDirectory { get; set; }

        public string OutboxDirectory { get; set; }

        public CallbacksFile CallbacksFile { get; set; }

        public ConfigurationSet ResultProcessingConfigurationSet { get; set; }

        internal ProfileCollection Collection { get; set; }

        /// <summary>
        /// Returns the live dictionary, not a copy, so enumeration sees concurrent changes.
        /// </summary>
        public IDictionary<string, RawResultsFile> UnprocessedFiles
        {
            get { return mUnprocessedFiles; }
        }

        /// <summary>
        /// A copy taken under mLock, so it does not change when the outbox is inspected again.
        /// </summary>
        public List<RawResultsFile> ProcessedFiles
        {
            get
            {
                lock (mLock)
                {
                    return mProcessedFiles.Values.ToList();
                }
            }
        }

        /// <summary>
        /// Computed from the current files on each read, without taking mLock.
        /// </summary>
        public bool FilesWithErrors
        {
            get { return mUnprocessedFiles.Values.Any(file => file.ProcessingState == ProcessingState.Error); }
        }

        public bool FilesProcessing
        {
            get { return mUnprocessedFiles.Values.Any(file => file.ProcessingState == ProcessingState.Queued || file.ProcessingState == ProcessingState.Processing); }
        }

        /// <summary>
        /// Counts only files being processed, whereas FilesProcessing also counts queued ones.
        /// </summary>
        internal bool FilesRunning
        {
            get { return mUnprocessedFiles.Values.Any(file => file.ProcessingState == ProcessingState.Processing); }
        }

        // Activating needs an existing inbox that no other active profile scans.
        public bool Active
        {
            get { return mActive; }
            set
            {
                lock (mLock)
                {
                    // Setting the current value returns early, with no inspection or notification.
                    if (value == mActive)
                    {
                        return;
                    }
                    if (value && (string.IsNullOrEmpty(InboxDirectory) || !Directory.Exists(InboxDirectory)))
                    {
                        throw new ArgumentException(OfflineProcessingUtilities.Translate(mEngine, "ERR_INBOX_DOES_NOT_EXIST", Name, InboxDirectory));
                    }
                    // The conflict check runs only when activating a profile that belongs to a
                    // collection. SameDirectory ignores case and trailing separators, so a profile
                    // on "C:\In" blocks another on "c:\in\". Deactivating never throws.
                    var scanning = value && Collection != null
                        ? Collection.Profiles.FirstOrDefault(profile => profile != this && profile.Active && SameDirectory(profile.InboxDirectory, InboxDirectory))
                        : null;
                    if (scanning != null)
                    {
                        throw new ArgumentException(OfflineProcessingUtilities.Translate(mEngine, "ERR_INBOX_SCANNED_BY_PROFILE", Name, scanning.Name));
                    }
                    mActive = value;
                }
                // Runs after mLock is released, because UpdateScanning takes mLock itself.
                // Inspect(true) waits for any running inspection and rereads the outbox.
                UpdateScanning();
                Inspect(true);
                NotifyChanged();
            }
        }

        #endregion

        /// <summary>
        /// The extension is compared without regard to case.
        /// </summary>
        public static bool IsResultsFile(string path)
        {
            return string.Equals(Path.GetExtension(path), OfflineProcessingConstants.RESULT_FILE_DOT_EXTENSION, StringComparison.OrdinalIgnoreCase);
        }

        #region Scanning

        internal void UpdateScanning()
        {
            var scan = mActive && Collection != null && !Collection.ProcessingShutDown;
            lock (mLock)
            {
                if (scan && mScanTimer == null)
                {
                    // The callback passes wait false, so a tick that overlaps a running Inspect
                    // returns at once instead of piling up threads.
                    mScanTimer = new Timer(state => Inspect(false, false), null, SCAN_INTERVAL_MILLISECONDS, SCAN_INTERVAL_MILLISECONDS);
                }
                else if (!scan && mScanTimer != null)
                {
                    // Dispose does not wait for a callback already in progress, so one Inspect may
                    // still finish after scanning stops.
                    mScanTimer.Dispose();
                    mScanTimer = null;
                }
            }
        }

        // Brings the file lists up to date with the inbox and, when asked or changed, the outbox;
        // then decides again what each unprocessed file waits for.
        internal void Inspect(bool inspectOutbox, bool wait = true)
        {
            // A timeout of Infinite blocks until the lock is free; a timeout of 0 returns without
            // doing anything if another inspection holds it.
            if (!Monitor.TryEnter(mInspectLock, wait ? Timeout.Infinite : 0))
            {
                return;
            }
            try
            {
                var changed = false;
                var inboxFiles = ListResultsFiles(InboxDirectory);
                var toRead = new List<RawResultsFile>();
                lock (mLock)
                {
                    // Files gone from the inbox are dropped unless they are being processed. The
                    // list is built first so that nothing is removed during the Where enumeration.
                    foreach (var file in mUnprocessedFiles.Values.Where(file => file.ProcessingState != ProcessingState.Processing && !inboxFiles.Contains(file.Path)).ToList())
                    {
                        RawResultsFile removed;
                        changed |= mUnprocessedFiles.TryRemove(file.Path, out removed);
                    }
                    foreach (var path in inboxFiles)
                    {
                        RawResultsFile file;
                        if (!mUnprocessedFiles.TryGetValue(path, out file))
                        {
                            file = new RawResultsFile(this, path, ProcessingState.Waiting);
                            mUnprocessedFiles[path] = file;
                            toRead.Add(file);
                            changed = true;
                        }
                        else if (file.ProcessingState == ProcessingState.MissingData && File.GetLastWriteTime(path) != file.FileDate)
                        {
                            toRead.Add(file);
                        }
                    }
                }
                foreach (var file in toRead)
                {
                    // Headers are read after mLock is released, so file reads do not block other
                    // users of the lock.
                    file.ReadHeader(mEngine);
                }
                changed |= Schedule();

                // A missing outbox gives DateTime.MinValue. mOutboxWriteTime also starts at that
                // value, so a missing outbox is not rescanned on every tick.
                var outboxWriteTime = Directory.Exists(OutboxDirectory) ? Directory.GetLastWriteTime(OutboxDirectory) : DateTime.MinValue;
                if (inspectOutbox || outboxWriteTime != mOutboxWriteTime)
                {
                    InspectOutbox(outboxWriteTime);
                    // Counts as a change whenever the outbox was inspected, even if the set of
                    // files stayed the same.
                    changed = true;
                }
                if (changed)
                {
                    NotifyChanged();
                }
            }
            finally
            {
                Monitor.Exit(mInspectLock);
            }
        }

        private void InspectOutbox(DateTime outboxWriteTime)
        {
            lock (mLock)
            {
                // Rebuilt from the directory listing: known files are reused, new ones are read
                // from their .info files, and files no longer present drop out.
                var processedFiles = new Dictionary<string, RawResultsFile>(StringComparer.Ordinal);
                foreach (var path in ListResultsFiles(OutboxDirectory))
                {
                    RawResultsFile file;
                    processedFiles[path] = mProcessedFiles.TryGetValue(path, out file) ? file : ReadProcessedFile(path);
                }
                mProcessedFiles = processedFiles;
                mOutboxWriteTime = outboxWriteTime;
            }
        }

        private RawResultsFile ReadProcessedFile(string path)
        {
            // Processed files carry the Scanning state. Without a .info file, ID, UUTCount,
            // reports and FileDate keep their defaults, and read errors are stored in ErrorMessage
            // instead of being thrown.
            var file = new RawResultsFile(this, path, ProcessingState.Scanning);
            var infoPath = path + OfflineProcessingConstants.INFO_DOT_EXTENSION;
            try
            {
                if (File.Exists(infoPath))
                {
                    var info = mEngine.NewPropertyObjectFile(PropertyObjectFileTypes.FileType_GenericFile);
                    info.Path = infoPath;
                    info.ReadFile(TypeConflictHandlerTypes.ConflictHandler_AutoResolve);
                    file.ID = info.Data.GetValString("ID", 0);
                    file.UUTCount = (int)info.Data.GetValNumber("UUTCount", 0);
                    var reports = info.Data.GetPropertyObject("Reports", 0);
                    for (var i = 0; i < reports.GetNumElements(); ++i)
                    {
                        file.Reports.Add(reports.GetValString("[" + i + "]", 0));
                    }
                    file.FileDate = File.GetLastWriteTime(infoPath);
                }
            }
            catch (Exception exception)
            {
                file.ErrorMessage = exception.Message;
            }
            return file;
        }

        private static HashSet<string> ListResultsFiles(string directory)
        {
            // A missing or empty directory gives an empty set. Matches from the search pattern are
            // checked again with IsResultsFile for the exact extension.
            var files = string.IsNullOrEmpty(directory) || !Directory.Exists(directory)
                ? Enumerable.Empty<string>()
                : Directory.EnumerateFiles(directory, OfflineProcessingConstants.RESULT_FILE_PATTERN).Where(IsResultsFile);
            // Full paths compared ordinally, so these match the dictionary keys.
            return new HashSet<string>(files.Select(Path.GetFullPath), StringComparer.Ordinal);
        }

        private static bool SameDirectory(string directory1, string directory2)
        {
            // Example: "C:\In\" and "c:\in" both normalize and then compare equal without regard
            // to case; an empty path on either side gives false.
            Func<string, string> normalize = directory => Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return !string.IsNullOrEmpty(directory1) && !string.IsNullOrEmpty(directory2)
                && string.Equals(normalize(directory1), normalize(directory2), StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Processing

        // A file without its completion mark waits unless files missing data are processed; an
        // active profile queues the others, a paused one lets them wait. Returns whether any changed.
        internal bool Schedule()
        {
            // A profile outside a collection schedules nothing and reports no change.
            if (Collection == null)
            {
                return false;
            }
            var processMissingData = Collection.AutomaticallyProcessFilesMissingData;
            var toQueue = new List<RawResultsFile>();
            var changed = false;
            lock (mLock)
            {
                foreach (var file in mUnprocessedFiles.Values)
                {
                    var state = file.ProcessingState;
                    // Only Waiting, MissingData and Queued files are reconsidered; Processing,
                    // Error and Scanning files are left alone.
                    if (state == ProcessingState.Waiting || state == ProcessingState.MissingData || state == ProcessingState.Queued)
                    {
                        if (!file.Complete && !processMissingData && !file.Requested)
                        {
                            // This can also demote a Queued file, for example when processing
                            // files missing data is switched off. TryStartProcessing then refuses
                            // that file, because it is no longer Queued.
                            file.ProcessingState = ProcessingState.MissingData;
                        }
                        else if (mActive || file.Requested)
                        {
                            file.ProcessingState = ProcessingState.Queued;
                            if (state != ProcessingState.Queued)
                            {
                                // Only files newly queued are handed over, so a file that was
                                // already queued is not enqueued twice.
                                toQueue.Add(file);
                            }
                        }
                        else
                        {
                            file.ProcessingState = ProcessingState.Waiting;
                        }
                        changed |= state != file.ProcessingState;
                    }
                }
            }
            // Called outside mLock, even when the list is empty.
            Collection.Enqueue(toQueue);
            return changed;
        }

        // Processing of one file alone, as asked from outside: a file elsewhere is copied into the inbox.
        internal void ProcessFile(string path, bool processFilesMissingData)
        {
            var inboxPath = Path.GetFullPath(Path.Combine(InboxDirectory, Path.GetFileName(path)));
            // The same file in the inbox is not copied. File.Copy does not overwrite, so an
            // existing file with that name in the inbox makes it throw.
            if (!string.Equals(Path.GetFullPath(path), inboxPath, StringComparison.Ordinal))
            {
                File.Copy(path, inboxPath);
            }
            // An existing entry is reused, so requesting a file already listed does not create a
            // second entry.
            var file = mUnprocessedFiles.GetOrAdd(inboxPath, key => new RawResultsFile(this, key, ProcessingState.Waiting));
            file.ReadHeader(mEngine);
            // Requested lets Schedule queue the file even while the profile is paused. An
            // incomplete file is requested only when processFilesMissingData is true.
            file.Requested = processFilesMissingData || file.Complete;
            Schedule();
            NotifyChanged();
        }

        internal bool TryStartProcessing(RawResultsFile file)
        {
            // The state check and change happen under one lock, so two workers cannot both start
            // the same file.
            lock (mLock)
            {
                if (file.ProcessingState != ProcessingState.Queued)
                {
                    return false;
                }
                file.ProcessingState = ProcessingState.Processing;
                return true;
            }
        }

        // Runs the generator on the file (on a worker thread); a file whose execution was terminated
        // or aborted waits again, one whose processing failed stays in the inbox with its error.
        internal void Process(RawResultsFile file)
        {
            var logger = Logger.GetInstance();
            logger.Info("LOG_PROCESSING_FILE", file.Path, Name);
            NotifyChanged();
            string error = null;
            var stopped = false;
            try
            {
                // The configuration is looked up again by GUID for each file, so a set that no
                // longer exists makes the file fail with an error.
                var configuration = new OfflineProcessingUtilities(mEngine).GetConfigurationSetForGUID(ResultProcessingConfigurationSet.GUID);
                if (configuration == null)
                {
                    throw new InvalidOperationException(OfflineProcessingUtilities.Translate(mEngine, "ERR_CONFIGURATION_SET_NOT_FOUND", ResultProcessingConfigurationSet.Name));
                }
                // The generator is loaded for each file and released in the finally block,
                // whatever the outcome.
                var generator = mEngine.GetSequenceFileEx(OfflineProcessingConstants.GENERATOR_SEQUENCE_FILE, 0, TypeConflictHandlerTypes.ConflictHandler_Prompt);
                try
                {
                    var arguments = mEngine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
                    arguments.SetValString("RawResultsFile", INSERT, file.Path);
                    arguments.SetPropertyObject("Configuration", INSERT, configuration.Configuration);
                    // An empty own callbacks path falls back to the collection's default callbacks
                    // file.
                    arguments.SetValString("CallbacksFile", INSERT, CallbacksFile.Path.Length > 0 ? CallbacksFile.Path : Collection.DefaultCallbacksFile.Path);
                    var execution = mEngine.NewExecution(generator, OfflineProcessingConstants.GENERATOR_SEQUENCE, arguments);
                    // -1 waits for the execution to end without a time limit.
                    execution.WaitForEnd(-1);
                    error = execution.ErrorMessage;
                    ExecutionRunStates runState;
                    ExecutionTerminationStates terminationState;
                    execution.GetStates(out runState, out terminationState);
                    // Any termination state other than not terminated counts as stopped.
                    stopped = terminationState != ExecutionTerminationStates.ExecutionDidNotTerminate;
                    if (error == null && !stopped)
                    {
                        // Without ReportPaths the list is empty, and the file still moves to the
                        // outbox.
                        var reports = execution.Result.Exists("ReportPaths", 0) ? execution.Result.GetPropertyObject("ReportPaths", 0) : null;
                        var reportPaths = Enumerable.Range(0, reports == null ? 0 : reports.GetNumElements())
                            .Select(i => reports.GetValString("[" + i + "]", 0)).ToList();
                        // With processed true, MoveToOutbox rethrows on failure, and the catch
                        // below turns that into the file's error.
                        MoveToOutbox(file, reportPaths, true);
                        Collection.AddReports(reportPaths);
                        logger.Info("LOG_PROCESSED_FILE", file.Path, reportPaths.Count);
                    }
                }
                finally
                {
                    mEngine.ReleaseSequenceFileEx(generator, 0);
                }
            }
            catch (Exception exception)
            {
                error = exception.Message;
            }
            lock (mLock)
            {
                // A successful move has already set the state to Scanning, so this block is
                // skipped. An error gives Error with its message, and a stop without an error
                // gives Waiting.
                if (file.ProcessingState == ProcessingState.Processing)
                {
                    file.ProcessingState = error != null ? ProcessingState.Error : ProcessingState.Waiting;
                    file.ErrorMessage = error;
                    // Requested survives only a stop, so a requested file that was terminated is
                    // queued again by the next Schedule even while the profile is paused; after
                    // success or an error it is cleared.
                    file.Requested &= stopped;
                }
            }
            if (error != null)
            {
                logger.Error("LOG_ERROR_PROCESSING_FILE", file.Path, error);
            }
        }

        // Moves the file to the outbox under a name no file there has yet, with a .info file beside it
        // that records its reports. Files being processed, and processed ones, move only when processed.
        internal bool MoveToOutbox(RawResultsFile file, IList<string> reports, bool processed)
        {
            lock (mLock)
            {
                var state = file.ProcessingState;
                // Manual moves refuse files that are being processed or already in the outbox;
                // moves after processing pass processed as true and go ahead.
                if (!processed && (state == ProcessingState.Processing || state == ProcessingState.Scanning))
                {
                    return false;
                }
                try
                {
                    Directory.CreateDirectory(OutboxDirectory);
                    var name = Path.GetFileNameWithoutExtension(file.Path);
                    var extension = Path.GetExtension(file.Path);
                    var target = Path.GetFullPath(Path.Combine(OutboxDirectory, name + extension));
                    // Example: if "run.ext" or "run.ext.info" exists, the loop tries "run_1.ext",
                    // then "run_2.ext", until neither the name nor its .info is taken.
                    for (var n = 1; File.Exists(target) || File.Exists(target + OfflineProcessingConstants.INFO_DOT_EXTENSION); ++n)
                    {
                        target = Path.GetFullPath(Path.Combine(OutboxDirectory, name + "_" + n + extension));
                    }
                    File.Move(file.Path, target);

                    var info = mEngine.NewPropertyObjectFile(PropertyObjectFileTypes.FileType_GenericFile);
                    info.Path = target + OfflineProcessingConstants.INFO_DOT_EXTENSION;
                    info.Data.SetValString("ID", INSERT, file.ID);
                    info.Data.SetValNumber("UUTCount", INSERT, file.UUTCount);
                    // An empty string array is created first, and the loop below fills it by
                    // index.
                    info.Data.SetPropertyObject("Reports", INSERT, mEngine.NewPropertyObject(PropertyValueTypes.PropValType_String, true, "", 0));
                    for (var i = 0; i < reports.Count; ++i)
                    {
                        info.Data.SetValString("Reports[" + i + "]", INSERT, reports[i]);
                    }
                    info.WriteFile(WriteFileFormat.WriteFileFormat_Ini);

                    RawResultsFile removed;
                    // The old inbox key is removed before Path changes to the outbox target.
                    mUnprocessedFiles.TryRemove(file.Path, out removed);
                    file.Path = target;
                    file.Reports = new List<string>(reports);
                    file.FileDate = File.GetLastWriteTime(info.Path);
                    // Scanning marks a processed file, the same state ReadProcessedFile gives.
                    file.ProcessingState = ProcessingState.Scanning;
                    mProcessedFiles[target] = file;
                }
                catch (Exception exception)
                {
                    // Manual moves log the error and return false; a move after processing
                    // rethrows to Process.
                    if (!processed)
                    {
                        Logger.GetInstance().Error("LOG_ERROR_MOVING_FILE_TO_OUTBOX", file.Path, exception.Message);
                        return false;
                    }
                    throw;
                }
            }
            // Raised after mLock is released.
            NotifyChanged();
            return true;
        }

        private void NotifyChanged()
        {
            // Collection is read once, so the null check and the call use the same value.
            var collection = Collection;
            if (collection != null)
            {
                collection.NotifyProfileChanged(this);
            }
        }

        #endregion
    }
}

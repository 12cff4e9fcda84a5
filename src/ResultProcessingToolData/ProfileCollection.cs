/*
 * Profiles feed their files into one shared FIFO queue. StartProcessing takes files from its head
 * and starts one background thread per file while fewer than MaximumConcurrency are running. When
 * a thread finishes, ProcessFile lowers the count, wakes whoever waits on mLock (RemoveProfile,
 * WaitForCompletion) and starts the next files. Profile changes reach the owner through Post,
 * which marshals to the owner's thread or, before its handle exists, keeps a pending flag that
 * HandleCreated replays. Reports of processed files collect in a list that GetReportsAndClear
 * empties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace ResultProcessingToolData
{
    /// <summary>
    /// The profiles, and the processing of their queued files: at most MaximumConcurrency files at
    /// once over all profiles. Changes are reported through the two callbacks on the owner's thread.
    /// </summary>
    public class ProfileCollection
    {
        #region Private Members

        private readonly Control mOwner;
        private readonly Thread mOwnerThread;
        private readonly Engine mEngine;
        private readonly Action<DeserializationProfile> mOnProfileChanged;
        private readonly Action<ProfileCollection> mOnProfilesChanged;
        private readonly ConcurrentList<DeserializationProfile> mProfiles = new ConcurrentList<DeserializationProfile>();
        /// <summary>
        /// Files waiting to be processed, oldest first. It is read and changed only under mLock.
        /// </summary>
        private readonly LinkedList<RawResultsFile> mQueue = new LinkedList<RawResultsFile>();
        private readonly List<string> mNewReports = new List<string>();
        private readonly object mLock = new object();
        /// <summary>
        /// Number of ProcessFile threads still running, guarded by mLock. WaitForCompletion waits
        /// for it to reach zero.
        /// </summary>
        private int mRunning;
        private int mMaximumConcurrency = 1;
        private bool mAutomaticallyProcessFilesMissingData;
        /// <summary>
        /// Set when a notification was posted from another thread before the owner had a handle.
        /// </summary>
        private bool mPendingNotification;

        #endregion

        public ProfileCollection(Control owner, Engine engine, Action<DeserializationProfile> onProfileChanged, Action<ProfileCollection> onProfilesChanged)
        {
            mOwner = owner;
            mOwnerThread = Thread.CurrentThread;
            mEngine = engine;
            mOnProfileChanged = onProfileChanged;
            mOnProfilesChanged = onProfilesChanged;
            DefaultCallbacksFile = new CallbacksFile(engine, "");
            // Replays at most one notification, and always the profiles-changed one. Any number of
            // profile or profiles notifications posted from other threads before the handle
            // existed therefore collapse into a single mOnProfilesChanged call.
            mOwner.HandleCreated += (sender, e) =>
            {
                // Pairs with the barrier in Post, so a flag set there just before the handle
                // appeared is seen here.
                Thread.MemoryBarrier();
                if (mPendingNotification)
                {
                    mPendingNotification = false;
                    mOnProfilesChanged(this);
                }
            };
        }

        #region Properties

        public ConcurrentList<DeserializationProfile> Profiles
        {
            get { return mProfiles; }
        }

        public CallbacksFile DefaultCallbacksFile { get; set; }

        public int MaximumConcurrency
        {
            get { return mMaximumConcurrency; }
            set
            {
                // Raising the limit starts queued files at once. Lowering it stops no running
                // file: new ones wait until mRunning falls below the new value, and a value of
                // zero or less starts nothing.
                mMaximumConcurrency = value;
                StartProcessing();
            }
        }

        public bool AutomaticallyProcessFilesMissingData
        {
            get { return mAutomaticallyProcessFilesMissingData; }
            set
            {
                mAutomaticallyProcessFilesMissingData = value;
                foreach (var profile in mProfiles)
                {
                    profile.Schedule();
                }
                NotifyProfilesChanged();
            }
        }

        /// <summary>
        /// While true, StartProcessing leaves the queue untouched. Queued files stay there until
        /// ReEnableProcessing.
        /// </summary>
        internal bool ProcessingShutDown { get; private set; }

        #endregion

        #region Profiles

        public DeserializationProfile GetProfileByName(string name)
        {
            return mProfiles.FirstOrDefault(profile => string.Equals(profile.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public int IndexOfProfileName(string name)
        {
            // Returns -1 when no profile has the name.
            return mProfiles.ToList().FindIndex(profile => string.Equals(profile.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        // A new profile with its own new inbox and outbox under the public directory, the default
        // callbacks file and the first result processing configuration.
        public DeserializationProfile InsertNew()
        {
            // The translation receives a literal "{0}" as its argument, so its result is itself a
            // format for UniqueName. If it gives "Profile {0}" and "Profile 1" exists, the name
            // becomes "Profile 2".
            var name = UniqueName(OfflineProcessingUtilities.Translate(mEngine, "NEW_PROFILE_NAME", "{0}"), 1);
            // Directory.CreateDirectory below accepts folders that already exist, so leftover
            // folders of an earlier profile with this name are reused.
            var folder = Path.Combine(mEngine.GetTestStandPath(TestStandPaths.TS_PublicDirectory), "OfflineResults", name);
            var profile = InsertNew(name, null);
            profile.InboxDirectory = Directory.CreateDirectory(Path.Combine(folder, "Inbox")).FullName;
            profile.OutboxDirectory = Directory.CreateDirectory(Path.Combine(folder, "Outbox")).FullName;
            return profile;
        }

        public DeserializationProfile InsertNew(string name, string guid)
        {
            var profile = new DeserializationProfile(mEngine, name, guid, "", "");
            // FirstOrDefault leaves the profile with no configuration when the process model has
            // none.
            profile.ResultProcessingConfigurationSet = new OfflineProcessingUtilities(mEngine).GetConfigurationSets().FirstOrDefault();
            InsertAt(mProfiles.Count, profile);
            return profile;
        }

        // Inserts the profile; a name or GUID that another profile has already is made unique.
        public void InsertAt(int index, DeserializationProfile profile)
        {
            if (GetProfileByName(profile.Name) != null)
            {
                // Braces in the name are doubled so string.Format treats them as text. An existing
                // "Line" makes the new one "Line (2)", then "Line (3)", and "A{1}" becomes "A{1}
                // (2)".
                profile.Name = UniqueName(profile.Name.Replace("{", "{{").Replace("}", "}}") + " ({0})", 2);
            }
            // GUIDs compare ignoring case, so a copy differing only in letter case still gets a
            // new GUID.
            if (mProfiles.Any(other => string.Equals(other.GUID, profile.GUID, StringComparison.OrdinalIgnoreCase)))
            {
                profile.GUID = OfflineProcessingUtilities.NewGUID();
            }
            profile.Collection = this;
            // An index past the end is clamped, so the profile is appended.
            mProfiles.Insert(Math.Min(index, mProfiles.Count), profile);
            profile.UpdateScanning();
            NotifyProfilesChanged();
        }

        // Removes the profile once none of its files is being processed; throws TimeoutException
        // when that takes longer than waitForLockTimeout milliseconds (-1: no limit).
        public void RemoveProfile(DeserializationProfile profile, int waitForLockTimeout)
        {
            // Cleared before waiting, ahead of the wait for its running files.
            profile.Active = false;
            // With -1 this deadline is already past, but the loop ignores it because
            // waitForLockTimeout is negative.
            var deadline = DateTime.UtcNow.AddMilliseconds(waitForLockTimeout);
            lock (mLock)
            {
                while (profile.FilesRunning)
                {
                    // Recomputed on every wake-up. With 5000 ms and a file that ends after 2 s,
                    // PulseAll wakes the wait, FilesRunning is rechecked and the loop ends with
                    // about 3000 ms to spare.
                    var remaining = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (waitForLockTimeout >= 0 && remaining <= 0)
                    {
                        throw new TimeoutException(OfflineProcessingUtilities.Translate(mEngine, "ERR_PROFILE_STILL_PROCESSING", profile.Name));
                    }
                    // Monitor.Wait releases mLock, so ProcessFile can take it to lower mRunning
                    // and pulse. With no limit the wait runs in 100 ms slices, rechecking each
                    // time.
                    Monitor.Wait(mLock, waitForLockTimeout >= 0 ? remaining : 100);
                }
            }
            mProfiles.Remove(profile);
            // Once Collection is no longer this collection, StartProcessing drops this profile's
            // files still in the queue instead of starting them.
            profile.Collection = null;
            profile.UpdateScanning();
            NotifyProfilesChanged();
        }

        public void InspectInboxAndOutbox()
        {
            foreach (var profile in mProfiles)
            {
                profile.Inspect(true);
            }
        }

        private string UniqueName(string format, int first)
        {
            // The first candidate uses first itself: format "X ({0})" with first 2 tries "X (2)",
            // then "X (3)" and so on until a name is free.
            var name = string.Format(format, first);
            for (var n = first + 1; GetProfileByName(name) != null; ++n)
            {
                name = string.Format(format, n);
            }
            return name;
        }

        #endregion

        #region Reports

        public IEnumerable<string> GetReportsAndClear()
        {
            // Copying and clearing under one lock means a report added by AddReports at the same
            // time lands in this result or the next, and none is lost.
            lock (mNewReports)
            {
                var reports = mNewReports.ToList();
                mNewReports.Clear();
                return reports;
            }
        }

        // The first report of the most recently processed file.
        public string GetFirstReportPath()
        {
            // Looks at the processed files of all profiles. The newest FileDate wins, and the
            // result is null when no file has a report.
            return mProfiles.SelectMany(profile => profile.ProcessedFiles)
                .Where(file => file.Reports.Count > 0)
                .OrderByDescending(file => file.FileDate)
                .Select(file => file.Reports[0])
                .FirstOrDefault();
        }

        internal void AddReports(IEnumerable<string> reports)
        {
            lock (mNewReports)
            {
                mNewReports.AddRange(reports);
            }
        }

        #endregion

        #region Processing

        internal void Enqueue(IEnumerable<RawResultsFile> files)
        {
            // All files are appended under one lock, so they keep their order and stay together in
            // the queue.
            lock (mLock)
            {
                foreach (var file in files)
                {
                    mQueue.AddLast(file);
                }
            }
            // Called after the lock is released; StartProcessing takes mLock itself.
            StartProcessing();
        }

        private void StartProcessing()
        {
            lock (mLock)
            {
                // Each pass removes the head of the queue. A file whose profile has left this
                // collection, or whose TryStartProcessing refuses it, is dropped from the queue
                // and not put back.
                while (!ProcessingShutDown && mRunning < mMaximumConcurrency && mQueue.Count > 0)
                {
                    var file = mQueue.First.Value;
                    mQueue.RemoveFirst();
                    if (file.Profile.Collection == this && file.Profile.TryStartProcessing(file))
                    {
                        ++mRunning;
                        // One thread per file. IsBackground keeps these threads from holding the
                        // process open at exit.
                        new Thread(() => ProcessFile(file)) { IsBackground = true }.Start();
                    }
                }
            }
        }

        private void ProcessFile(RawResultsFile file)
        {
            try
            {
                file.Profile.Process(file);
            }
            finally
            {
                // In finally, so the count drops and waiters wake even when Process throws.
                lock (mLock)
                {
                    --mRunning;
                    // Wakes every waiter on mLock, both RemoveProfile and WaitForCompletion, since
                    // each rechecks its own condition.
                    Monitor.PulseAll(mLock);
                }
                // Runs outside mLock. The freed slot then goes to the next queued file.
                NotifyProfileChanged(file.Profile);
                StartProcessing();
            }
        }

        public void ShutdownProcessing()
        {
            // Files already being processed keep running; use WaitForCompletion to wait for them.
            ProcessingShutDown = true;
            foreach (var profile in mProfiles)
            {
                profile.UpdateScanning();
            }
        }

        public void ReEnableProcessing()
        {
            ProcessingShutDown = false;
            foreach (var profile in mProfiles)
            {
                profile.UpdateScanning();
            }
            StartProcessing();
        }

        // Waits up to timeout seconds for the files being processed; returns whether none is left.
        public bool WaitForCompletion(int timeout)
        {
            // The timeout is in seconds. With 0, the method returns at once, telling whether no
            // file is running.
            var deadline = DateTime.UtcNow.AddSeconds(timeout);
            lock (mLock)
            {
                while (mRunning > 0)
                {
                    var remaining = deadline - DateTime.UtcNow;
                    if (remaining <= TimeSpan.Zero)
                    {
                        break;
                    }
                    // Releases mLock while waiting and is woken by PulseAll in ProcessFile, or
                    // when the time left runs out.
                    Monitor.Wait(mLock, remaining);
                }
                return mRunning == 0;
            }
        }

        public void ReleaseCallbacksFiles()
        {
            DefaultCallbacksFile.Release();
            foreach (var profile in mProfiles)
            {
                profile.CallbacksFile.Release();
            }
        }

        public void Dispose()
        {
            // Stops new files from starting but does not wait for running ones.
            ShutdownProcessing();
        }

        #endregion

        #region Notifications

        internal void NotifyProfileChanged(DeserializationProfile profile)
        {
            Post(() => mOnProfileChanged(profile));
        }

        private void NotifyProfilesChanged()
        {
            Post(() => mOnProfilesChanged(this));
        }

        // Calls back on the owner's thread, and never waits for it.
        private void Post(Action callback)
        {
            // Case one: a handle exists, so the callback is queued to the owner's thread and Post
            // returns without waiting.
            if (mOwner.IsHandleCreated)
            {
                try
                {
                    // BeginInvoke throws InvalidOperationException if the handle is destroyed
                    // between the check above and this call; that notification is then dropped.
                    mOwner.BeginInvoke(callback);
                }
                catch (InvalidOperationException)
                {
                    // The owner's window is gone.
                }
            }
            else if (Thread.CurrentThread == mOwnerThread)
            {
                // Case two: the owner's own thread with no handle yet, so the callback runs here,
                // synchronously.
                callback();
            }
            else
            {
                // Case three: another thread before the handle exists. Only a flag is kept, and
                // HandleCreated later turns it into one profiles-changed call, whatever this
                // callback was.
                mPendingNotification = true;
                // The handle may have been made, and its HandleCreated handled, since the test above.
                Thread.MemoryBarrier();
                if (mOwner.IsHandleCreated)
                {
                    // The handle appeared meanwhile, so the callback goes through BeginInvoke
                    // after all. If HandleCreated also saw the flag, the owner may get this
                    // notification twice.
                    Post(callback);
                }
            }
        }

        #endregion
    }
}

/*
 * Event argument types that the profiles control passes to its handlers. Each carries the data for
 * one request, fixed at construction, such as a report path, profiles or files. A few also have
 * settable properties (Handled, AddedIndex, AddedIndices) that a handler can write, so the result
 * travels back to the raiser on the same object.
 */
using System;
using System.Collections.Generic;
using ResultProcessingToolData;

namespace OfflineProcessingUtilityProfilesControl
{
    public class ShowReportEventArgs : EventArgs
    {
        public ShowReportEventArgs(string reportPath)
        {
            ReportPath = reportPath;
        }

        public string ReportPath { get; private set; }
    }

    public class ShowConfigurationDialogEventArgs : EventArgs
    {
        public ShowConfigurationDialogEventArgs(DeserializationProfile profile)
        {
            Profile = profile;
            // The profile must not be null, since its configuration set is read here; a profile
            // without a configuration set gives an empty name rather than null.
            ConfigurationName = profile.ResultProcessingConfigurationSet != null ? profile.ResultProcessingConfigurationSet.Name : "";
        }

        public string ConfigurationName { get; private set; }

        public DeserializationProfile Profile { get; private set; }
    }

    public class MoveToOutboxEventArgs : EventArgs
    {
        public MoveToOutboxEventArgs(List<RawResultsFile> files)
        {
            Files = files;
        }

        public List<RawResultsFile> Files { get; private set; }
    }

    public class DeleteFilesEventArgs : EventArgs
    {
        public DeleteFilesEventArgs(List<string> files)
        {
            Files = files;
        }

        public List<string> Files { get; private set; }

        /// <summary>
        /// Settable by handlers, unlike the list passed in; it starts false.
        /// </summary>
        public bool Handled { get; set; }
    }

    public class NewProfileEventArgs : EventArgs
    {
        /// <summary>
        /// There is no constructor, so this stays 0 until a handler sets it.
        /// </summary>
        public int AddedIndex { get; set; }
    }

    public class DeleteProfilesEventArgs : EventArgs
    {
        public DeleteProfilesEventArgs(List<DeserializationProfile> profiles, bool prompt)
        {
            Profiles = profiles;
            Prompt = prompt;
        }

        public List<DeserializationProfile> Profiles { get; private set; }

        /// <summary>
        /// Fixed by the raiser; it is read-only to handlers, unlike Handled.
        /// </summary>
        public bool Prompt { get; private set; }

        public bool Handled { get; set; }
    }

    public class CopyProfilesEventArgs : EventArgs
    {
        public CopyProfilesEventArgs(List<DeserializationProfile> profiles)
        {
            Profiles = profiles;
        }

        public List<DeserializationProfile> Profiles { get; private set; }
    }

    public class PasteProfileEventArgs : EventArgs
    {
        public PasteProfileEventArgs(string afterProfileName)
        {
            AfterProfileName = afterProfileName;
            // Starts as an empty list, not null, so handlers can add indices directly without
            // creating it first.
            AddedIndices = new List<int>();
        }

        public string AfterProfileName { get; private set; }

        public List<int> AddedIndices { get; set; }
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using ResultProcessingToolData;

namespace OfflineProcessingUtilityProfilesControl
{
    public class ProfilesControl : UserControl
    {
        private Engine mEngine;
        private ProfileCollection mProfiles;

        public event EventHandler<ShowReportEventArgs> OnShowReport;
        public event EventHandler<ShowConfigurationDialogEventArgs> OnShowConfigurationsDialog;
        public event EventHandler<MoveToOutboxEventArgs> OnMoveToOutbox;
        public event EventHandler<ShowConfigurationDialogEventArgs> OnShowEditConfigurationDialog;
        public event EventHandler<DeleteFilesEventArgs> OnDeleteFiles;
        public event EventHandler<NewProfileEventArgs> OnNewProfile;
        public event EventHandler<DeleteProfilesEventArgs> OnDeleteProfiles;
        public event EventHandler<CopyProfilesEventArgs> OnCopyProfiles;
        public event EventHandler<PasteProfileEventArgs> OnPasteProfile;

        public DeserializationProfile SelectedProfile { get { return null; } }

        public List<DeserializationProfile> SelectedProfiles { get { return new List<DeserializationProfile>(); } }

        public void InitializeControl(Engine engine) { mEngine = engine; }

        public void UpdateRootProfileCollection(ProfileCollection profiles) { mProfiles = profiles; }

        public void WriteExpandedStatePropertyObject(PropertyObject expandedState) { }

        public PropertyObject ReadExpandedStatePropertyObject() { return mEngine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0); }

        public void DoNewProfile(object sender) { throw new NotImplementedException(); }

        public void DoDeleteProfiles(object sender, bool prompt) { throw new NotImplementedException(); }

        public void DoPasteProfile(object sender) { throw new NotImplementedException(); }

        public bool CanCopy() { return false; }

        public bool CanCut() { return false; }

        public bool CanPaste() { return false; }

        public void ResizeColumnsToFillControl() { }

        public bool SelectReport(string reportPath) { throw new NotImplementedException(); }

        public bool SelectFile(string profileName, Func<string, bool> predicate, Func<string, string> keySelector, Func<string, string> formatter) { throw new NotImplementedException(); }
    }
}

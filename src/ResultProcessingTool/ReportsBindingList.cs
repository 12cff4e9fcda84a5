/*
 * Keeps a bounded list of reports, bound to a combo box, that drops the oldest entries once
 * MaximumSize is exceeded. A report's position is found without searching the list. Each path maps
 * to an insertion number, and Offset counts the removals, so the position is the stored number
 * minus Offset. Resize trims the list after every add and every size change. It keeps the selected
 * report whenever that report is the oldest entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Utility;

namespace ResultProcessingTool
{
    internal class ReportsBindingList
    {
        private BindingList<ReportInformation> BindingList { get; set; }

        /// <summary>
        /// Maps a path to its insertion number, not to its list position; subtract Offset to get
        /// the position.
        /// </summary>
        private Dictionary<String, int> ReportLocationToIndex { get; set; }

        /// <summary>
        /// Number of entries removed from the front so far.
        /// </summary>
        private int Offset { get; set; }

        private ComboBox ReportsCombo { get; set; }

        private int mMaximumSize;

        /// <summary>
        /// True only while Resize runs, so selection-change handlers can tell changes made by
        /// trimming from user changes.
        /// </summary>
        public bool SelectedIndexChangedCallbackGuard { get; private set; }

        public int MaximumSize
        {
            get
            {
                return mMaximumSize;
            }
            set
            {
                // Lowering the size trims the list immediately through Resize.
                if (value <= 0)
                    throw new ArgumentOutOfRangeException();

                mMaximumSize = value;
                Resize();
            }
        }

        /// <summary>
        /// Next insertion number. It only increases, so numbers are never reused.
        /// </summary>
        private int NextIndex { get; set; }

        public int Count
        {
            get
            {
                return BindingList.Count;
            }
        }

        public ReportInformation this[int i]
        {
            get
            {
                return BindingList[i];
            }
        }
        public ReportsBindingList(ComboBox reportsCombo)
        {
            BindingList = new BindingList<ReportInformation>();
            ReportLocationToIndex = new Dictionary<String, int>();
            Offset = 0;
            NextIndex = 0;

            ReportsCombo = reportsCombo;
            mMaximumSize = 5;

            // With ValueMember set to ReportPath, SelectedValue returns the path string, which
            // Resize uses to restore the selection.
            ReportsCombo.DisplayMember = "StringRepr";
            ReportsCombo.ValueMember = "ReportPath";
            ReportsCombo.DataSource = BindingList;
        }

        public void AddIfDoesNotExist(ReportInformation report)
        {
            // A path that is already present is ignored, and the existing entry keeps its Seen
            // state.
            if (!Contains(report.ReportPath))
            {
                ReportLocationToIndex.Add(report.ReportPath, NextIndex++);
                BindingList.Add(report);
                Resize();
            }
        }

        private void Resize()
        {
            SelectedIndexChangedCallbackGuard = true;
            try
            {
                String selectedPath = ReportsCombo.SelectedValue as String;

                while (Count > MaximumSize)
                {
                    Int32 removeIndex = 0;

                    // If the oldest entry is the selected one, the second entry is removed
                    // instead. The selected entry's insertion number is raised by one so it stays
                    // at position zero after Offset grows. Example: maximum 2, A=0, B=1, C=2
                    // added, A selected: A becomes 1, B is removed, Offset becomes 1, and A maps
                    // to 1-1=0 while C maps to 2-1=1.
                    if (selectedPath != null && BindingList[0].ReportPath == selectedPath)
                    {
                        removeIndex = 1;
                        ReportLocationToIndex[BindingList[0].ReportPath] += 1;
                    }

                    ReportLocationToIndex.Remove(BindingList[removeIndex].ReportPath);

                    ++Offset;
                    BindingList.RemoveAt(removeIndex);
                }

                if (selectedPath != null)
                {
                    // The selection is set again by path because removing items from the bound
                    // list can move the combo's selection.
                    ReportsCombo.SelectedValue = selectedPath;
                }
            }
            finally
            {
                SelectedIndexChangedCallbackGuard = false;
            }
        }

        public bool GetIndexForPath(string path, out Int32 index)
        {
            Boolean found = Contains(path);

            if (found)
            {
                // Example: stored number 3 after 2 removals gives position 1.
                index = ReportLocationToIndex[path] - Offset;
            }
            else
            {
                // index is -1 whenever the path is absent.
                index = -1;
            }

            return found;
        }

        public bool GetIndexAndReportForPath(string path, out Int32 index, out ReportInformation report)
        {
            Boolean found = Contains(path);

            if (found)
            {
                index = ReportLocationToIndex[path] - Offset;
                report = BindingList[index];
            }
            else
            {
                index = -1;
                report = null;
            }

            return found;
        }

        private bool Contains(string path)
        {
            return ReportLocationToIndex.ContainsKey(path);
        }

        /// <summary>
        /// Calls to this method are omitted unless the DEBUG symbol is defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void ValidateContains(string path)
        {
            Boolean dictionaryContainsKey = ReportLocationToIndex.ContainsKey(path);
            Boolean listContainsPath = BindingList.Any(report => report.ReportPath == path);
        }

        [Conditional("DEBUG")]
        private void ValidateListsInSync()
        {
        }
    }

    /// <summary>
    /// A report entry whose property changes are announced through INotifyPropertyChanged, so bound
    /// controls can update.
    /// </summary>
    internal class ReportInformation : INotifyPropertyChanged
    {
        private String reportPath;
        public String ReportPath
        {
            get 
            {
                return reportPath;
            }
            set
            {
                reportPath = value;
                // The file name is always derived from the path, and ReportFileName raises its own
                // change notice before ReportPath raises one.
                ReportFileName = LongPath.GetFileName(reportPath);

                RaisePropertyChanged("ReportPath");
            }
        }

        private String reportFileName;
        public String ReportFileName
        {
            get
            {
                return reportFileName;
            }
            private set
            {
                reportFileName = value;
                RaisePropertyChanged("ReportFileName");
            }
        }

        private Boolean seen;
        public Boolean Seen
        {
            get
            {
                return seen;
            }
            set
            {
                // A notice is raised only on an actual change. The constructor's Seen = false
                // therefore raises nothing, because the field already holds false.
                if (seen != value)
                {
                    seen = value;
                    RaisePropertyChanged("Seen");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ReportInformation(String reportPath, Boolean seen)
        {
            ReportPath = reportPath;
            Seen = seen;
        }

        public override string ToString()
        {
            if (Seen)
            {
                return ReportFileName;
            }
            else
            {
                // An asterisk marks a report that has not been seen.
                return ReportFileName + "*";
            } 
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}   

/*
 * Wraps the engine for the utility's messages, files and configurations. Every text shown to the
 * user passes through Translate, which looks the symbol up in the RESULTS_SERIALIZER section and
 * fills in the arguments; the message-box helpers use it for their titles as well. The file
 * helpers delete raw results files together with their .info files, open a file's folder, or read
 * a file's ID through the engine's property-object files. The configuration helpers reread the
 * process model's configuration file on every call, so the sets and indexes they return reflect
 * the file at that moment. Instance methods use the engine given to the constructor; the static
 * ones take an engine as a parameter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ManagedModelSupport;
using NationalInstruments.TestStand.Interop.API;

namespace ResultProcessingToolData
{
    /// <summary>
    /// Helpers of the utility: translated strings and message boxes, the process model's result
    /// processing configurations, and file operations.
    /// </summary>
    public class OfflineProcessingUtilities
    {
        private readonly Engine mEngine;

        public OfflineProcessingUtilities(Engine engine)
        {
            mEngine = engine;
        }

        #region Strings and message boxes

        // The text of the symbol in the utility's string-file section, with the arguments filled in;
        // a symbol that the section lacks is returned as it is.
        public static string Translate(Engine engine, string symbol, params object[] args)
        {
            object found;
            var text = engine.GetResourceString(OfflineProcessingConstants.LOCALIZATION_SECTION, symbol, null, out found);
            // A found text is a composite format string, so "{0}" takes the first argument, and
            // malformed braces in the text make string.Format throw. The found flag comes back
            // boxed, hence the cast.
            return (bool)found ? string.Format(text, args) : symbol;
        }

        public string Translate(string symbol, params object[] args)
        {
            return Translate(mEngine, symbol, args);
        }

        public void ShowErrorMessageBox(string message, Exception exception = null)
        {
            if (exception != null)
            {
                // The exception's text goes below the message, separated by a blank line.
                message += Environment.NewLine + Environment.NewLine + exception.Message;
            }
            MessageBox.Show(message, Translate("ERR_BOX_TITLE"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ShowErrorMessageBoxIfErrors(string symbol, List<string> items)
        {
            // An empty list shows nothing. Otherwise the items, one per line, fill the first
            // placeholder of the symbol's text.
            if (items.Count > 0)
            {
                ShowErrorMessageBox(Translate(symbol, string.Join(Environment.NewLine, items)));
            }
        }

        public DialogResult ShowWarningMessageBox(string message, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(message, Translate("OFFLINE_PROCESSING_UTILITY"), buttons, MessageBoxIcon.Warning, defaultButton);
        }

        #endregion

        #region Files

        // Returns the chosen file, or null when the user cancels.
        public string DisplayBrowseFileDialog(string initialPath, string extension, string filterSymbol)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Filter = Translate(filterSymbol);
                dialog.DefaultExt = extension;
                dialog.FileName = initialPath;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }

        // Deletes the raw results files and the .info files beside them; returns the files that remain.
        public List<string> DeleteFiles(List<string> files, bool prompt)
        {
            // Nothing is deleted when the list is empty, or when prompting and the user does not
            // answer Yes. No is the default button. In these cases the whole input list comes back
            // as remaining.
            if (files.Count == 0 || (prompt && ShowWarningMessageBox(Translate("WARN_DELETE_FILES", string.Join(Environment.NewLine, files)),
                MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2) != DialogResult.Yes))
            {
                return files;
            }
            var remaining = new List<string>();
            var errors = new List<string>();
            foreach (var file in files)
            {
                try
                {
                    File.Delete(file);
                    // File.Delete does not throw for a missing file, so a raw file without an
                    // .info file is deleted without error.
                    File.Delete(file + OfflineProcessingConstants.INFO_DOT_EXTENSION);
                }
                catch (Exception exception)
                {
                    // Either delete failing keeps the raw file in the returned list.
                    remaining.Add(file);
                    errors.Add(file + ": " + exception.Message);
                }
            }
            // Failures are collected so that one message box lists them all after the loop.
            ShowErrorMessageBoxIfErrors("ERR_FILES_COULD_NOT_BE_DELETED", errors);
            return remaining;
        }

        public void BrowseToFile(string path)
        {
            try
            {
                // Starts the folder that holds the file, not the file itself, so the shell opens
                // it with its handler for directories.
                Process.Start(Path.GetDirectoryName(path));
            }
            catch (Exception exception)
            {
                ShowErrorMessageBox(Translate("ERR_COULD_NOT_BROWSE_TO_FOLDER", path), exception);
            }
        }

        public void CopyStringsToClipboard(string text)
        {
            Clipboard.SetText(text);
        }

        public static void ProcessFile(DeserializationProfile profile, string path, bool processFilesMissingData)
        {
            profile.ProcessFile(path, processFilesMissingData);
        }

        // The TSR ID of a raw results file; "" when the file cannot be read.
        public static string GetRawResultsFileID(Engine engine, string path)
        {
            try
            {
                var file = engine.NewPropertyObjectFile(PropertyObjectFileTypes.FileType_GenericFile);
                file.Path = path;
                file.ReadFile(TypeConflictHandlerTypes.ConflictHandler_AutoResolve);
                return file.Data.GetValString("ID", 0);
            }
            catch (Exception)
            {
                return "";
            }
        }

        internal static string NewGUID()
        {
            // The "B" format puts braces around the hyphenated digits, which are then upper-cased.
            return Guid.NewGuid().ToString("B").ToUpperInvariant();
        }

        #endregion

        #region Result processing configurations

        // The process model's configurations; none when its configuration file cannot be read.
        public List<ConfigurationSet> GetConfigurationSets()
        {
            var file = mEngine.NewPropertyObjectFile(PropertyObjectFileTypes.FileType_GenericFile);
            file.Path = NativeMethodsWrap.GetResultProcessingConfigurationFilePath(mEngine);
            try
            {
                file.ReadFile(TypeConflictHandlerTypes.ConflictHandler_AutoResolve);
            }
            catch (FormatException)
            {
                return new List<ConfigurationSet>();
            }
            // InsertIfMissing keeps this lookup from failing when the file has no configurations
            // property.
            var configurations = file.Data.GetPropertyObject(NativeMethodsWrap.CONFIGURATIONS, (int)PropertyOptions.PropOption_InsertIfMissing);
            // Each array element becomes a ConfigurationSet in file order, so an index in the list
            // equals the element's array offset.
            return Enumerable.Range(0, configurations.GetNumElements())
                .Select(i => new ConfigurationSet(configurations.GetPropertyObjectByOffset(i, 0)))
                .ToList();
        }

        public ConfigurationSet GetConfigurationSetForGUID(string guid)
        {
            // GUIDs are compared ignoring case. The first match wins, and the result is null when
            // none matches.
            return GetConfigurationSets().FirstOrDefault(set => string.Equals(set.GUID, guid, StringComparison.OrdinalIgnoreCase));
        }

        public int GetConfigurationSetIndex(string configurationName)
        {
            // Names are compared exactly and case-sensitively. The result is -1 when no
            // configuration has the name, and every lookup rereads the configuration file.
            return GetConfigurationSets().FindIndex(set => set.Name == configurationName);
        }

        // Lets the user choose a configuration; returns its index, or -1 when cancelled.
        public int DisplayEditConfigurationsDialog(int index)
        {
            return NativeMethodsWrap.DisplayResultProcessingConfigurationsDialog(mEngine, index);
        }

        public void DisplayEditConfigurationDialog(string configurationName)
        {
            NativeMethodsWrap.DisplayEditResultProcessingConfigurationDialog(mEngine, configurationName);
        }

        #endregion
    }
}

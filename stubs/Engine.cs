// Stand-in for the TestStand engine (NationalInstruments.TestStand.Interop.API), the host program of
// the utility. It is not TestStand: one station per process, shared by every Engine instance. Its
// TestStand directory is the folder of the running program; its public directory is the folder named
// by the environment variable TESTSTAND_PUBLIC (else the program's folder). It reads string files
// from Components/Language/English/*.ini under both, keeps configuration files under <public>/Cfg,
// loads any existing file as a sequence file, and runs executions of its own
// NI_OfflineResultsGenerator.seq (see Execution.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace NationalInstruments.TestStand.Interop.API
{
    public enum TestStandPaths
    {
        TS_UserStationCallbacks,
        TS_NationalInstrumentsStationCallbacks,
        TS_PublicDirectory
    }

    [Flags]
    public enum eFileDialogOptions
    {
        foValidateNone = 0,
        foRestoreCWD = 1,
        foSelect = 2,
        foNoReadOnlyReturn = 4,
        foNoDereferenceLinks = 8,
        foSelectFolders = 16
    }

    public enum FindFilePromptOptions
    {
        omHide
    }

    public enum FindFileSearchListOptions
    {
        omSystemAndUserPathsOnly
    }

    public enum UIMessageCodes
    {
        UIMsg_EventFIFOOverflow
    }

    public class UIMessage
    {
        public UIMessageCodes Event { get; internal set; }
    }

    public class StationOptions
    {
        public bool RequireUserLogin { get; set; }

        public bool EnableUserPrivilegeChecking { get; set; }
    }

    public class SequenceFile
    {
        internal SequenceFile(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    internal static class Station
    {
        internal const string GeneratorFileName = "NI_OfflineResultsGenerator.seq";
        private const string ModelSupportFileName = "ModelSupport.seq";

        private static readonly Dictionary<string, Dictionary<string, string>> sStrings =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private static string sStringsLoadedFrom;

        internal static readonly List<Execution> Executions = new List<Execution>();
        internal static readonly StationOptions Options = new StationOptions();
        internal static string EnvironmentPath = "";

        internal static string TestStandDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        internal static string PublicDirectory
        {
            get
            {
                var publicDirectory = Environment.GetEnvironmentVariable("TESTSTAND_PUBLIC");
                return string.IsNullOrEmpty(publicDirectory) ? TestStandDirectory : Path.GetFullPath(publicDirectory);
            }
        }

        internal static string CfgDirectory
        {
            get { return Path.Combine(PublicDirectory, "Cfg"); }
        }

        internal static IEnumerable<string> ComponentsDirectories
        {
            get
            {
                return new[] { TestStandDirectory, PublicDirectory }
                    .Select(directory => Path.Combine(directory, "Components"))
                    .Distinct(StringComparer.Ordinal);
            }
        }

        internal static string ToLocalPath(string path)
        {
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            return Path.IsPathRooted(path) ? path : Path.Combine(PublicDirectory, path);
        }

        internal static bool IsHostSequenceFile(string path, string fileName)
        {
            return string.Equals(Path.GetFileName(path.Replace('\\', '/')), fileName, StringComparison.OrdinalIgnoreCase);
        }

        internal static bool IsHostSequenceFile(string path)
        {
            return IsHostSequenceFile(path, GeneratorFileName) || IsHostSequenceFile(path, ModelSupportFileName);
        }

        // Cfg/Station.ini holds the stand-in station's own settings (property text format).
        internal static bool ReadStationSetting(string name, bool defaultValue)
        {
            var file = new PropertyObjectFile { Path = Path.Combine(CfgDirectory, "Station.ini") };
            if (!File.Exists(file.Path))
            {
                return defaultValue;
            }
            file.ReadFile(TypeConflictHandlerTypes.ConflictHandler_AutoResolve);
            return file.Data.Exists(name, 0) ? file.Data.GetValBoolean(name, 0) : defaultValue;
        }

        internal static string GetString(string section, string symbol)
        {
            lock (sStrings)
            {
                var from = string.Join("|", ComponentsDirectories);
                if (sStringsLoadedFrom != from)
                {
                    sStrings.Clear();
                    foreach (var directory in ComponentsDirectories)
                    {
                        var languageDirectory = Path.Combine(directory, "Language", "English");
                        if (Directory.Exists(languageDirectory))
                        {
                            foreach (var file in Directory.GetFiles(languageDirectory, "*.ini"))
                            {
                                ReadStringFile(file);
                            }
                        }
                    }
                    sStringsLoadedFrom = from;
                }
                Dictionary<string, string> symbols;
                string text;
                return sStrings.TryGetValue(section, out symbols) && symbols.TryGetValue(symbol, out text) ? text : null;
            }
        }

        private static void ReadStringFile(string file)
        {
            Dictionary<string, string> symbols = null;
            foreach (var rawLine in File.ReadAllLines(file))
            {
                var line = rawLine.Trim();
                if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                {
                    var section = line.Substring(1, line.Length - 2);
                    if (!sStrings.TryGetValue(section, out symbols))
                    {
                        symbols = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        sStrings[section] = symbols;
                    }
                    continue;
                }
                var equals = line.IndexOf('=');
                if (symbols == null || equals <= 0 || line.StartsWith(";", StringComparison.Ordinal))
                {
                    continue;
                }
                var value = line.Substring(equals + 1).Trim();
                if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
                {
                    value = value.Substring(1, value.Length - 2);
                }
                var text = new StringBuilder();
                for (var i = 0; i < value.Length; ++i)
                {
                    var c = value[i];
                    if (c == '\\' && i + 1 < value.Length)
                    {
                        c = value[++i];
                        c = c == 'n' ? '\n' : c == 't' ? '\t' : c;
                    }
                    text.Append(c);
                }
                symbols[line.Substring(0, equals).Trim()] = text.ToString();
            }
        }
    }

    public class Engine
    {
        private static int sModalDialogs;

        public bool PersistConfigFile { get; set; }

        public StationOptions StationOptions
        {
            get { return Station.Options; }
        }

        public string VersionString
        {
            // This stub returns a fixed text, whereas TestStand's engine reports the version of
            // the installed TestStand.
            get { return "21.0.0 (stand-in engine)"; }
        }

        #region Sequence files and executions

        /// <summary>
        /// Parses nothing. Any existing file gives a SequenceFile that holds only its path, and so
        /// do the generator and ModelSupport names even when no such file exists. TestStand's
        /// engine loads the sequence file instead.
        /// </summary>
        public SequenceFile GetSequenceFileEx(string seqFilePath, int getSeqFileFlags, TypeConflictHandlerTypes typeConflictHandler)
        {
            var path = Station.ToLocalPath(seqFilePath);
            if (File.Exists(path) || Station.IsHostSequenceFile(seqFilePath))
            {
                return new SequenceFile(File.Exists(path) ? path : seqFilePath);
            }
            throw new FileNotFoundException("Unable to locate sequence file '" + seqFilePath + "'.", seqFilePath);
        }

        /// <summary>
        /// This stub only checks for null, whereas TestStand releases the engine's reference to the
        /// loaded file. The stub keeps no such reference.
        /// </summary>
        public bool ReleaseSequenceFileEx(SequenceFile seqFileToRelease, int options)
        {
            return seqFileToRelease != null;
        }

        public Execution NewExecution(SequenceFile sequenceFile, string sequenceName, PropertyObject sequenceArgs)
        {
            return new Execution(sequenceFile, sequenceName, sequenceArgs);
        }

        public void TerminateAll()
        {
            foreach (var execution in Execution.Incomplete())
            {
                execution.Terminate();
            }
        }

        public void AbortAll()
        {
            foreach (var execution in Execution.Incomplete())
            {
                execution.Abort();
            }
        }

        #endregion

        #region Station

        public string GetTestStandPath(TestStandPaths path)
        {
            if (path == TestStandPaths.TS_PublicDirectory)
            {
                return Station.PublicDirectory;
            }
            var directory = path == TestStandPaths.TS_UserStationCallbacks ? Station.PublicDirectory : Station.TestStandDirectory;
            return Path.Combine(directory, "Components");
        }

        public string GetEnvironmentPath()
        {
            return Station.EnvironmentPath;
        }

        public void LoadTypePaletteFilesEx(TypeConflictHandlerTypes handlerType, int options)
        {
            // The stand-in station has no type palette files.
        }

        public object GetSyncManager(string name)
        {
            return TSSyncLib.SyncManager.Instance;
        }

        public string GetLicenseDescription(int options)
        {
            return "Stand-in engine, not registered: no TestStand licence is present.";
        }

        public bool GetProductRegistrationInfo(out string info1, out string info2, out string info3)
        {
            info1 = info2 = info3 = "";
            return false;
        }

        public string GetResourceString(string category, string symbol, object defaultString, out object found)
        {
            var text = Station.GetString(category, symbol);
            found = text != null;
            return text ?? (defaultString as string ?? "");
        }

        /// <summary>
        /// Ignores the prompt, search-list, command and current-file arguments. It looks only in
        /// the public directory and then the TestStand directory, whereas TestStand searches its
        /// configured search directories.
        /// </summary>
        public bool FindFile(string fileToFind, out string absolutePath, out bool userCancelled, FindFilePromptOptions promptOption,
            FindFileSearchListOptions srchListOption, bool isCommand, object currentSequenceFile)
        {
            userCancelled = false;
            var relativePath = fileToFind.Replace("$(Platform)", Environment.Is64BitProcess ? "64-bit" : "32-bit").Replace('\\', Path.DirectorySeparatorChar);
            absolutePath = new[] { Station.PublicDirectory, Station.TestStandDirectory }
                .Select(directory => Path.Combine(directory, relativePath))
                .FirstOrDefault(File.Exists);
            return absolutePath != null;
        }

        #endregion

        #region Dialogs

        public int NotifyStartOfModalDialogEx(object sequenceContextParam, out bool shouldAbort)
        {
            shouldAbort = false;
            return ++sModalDialogs;
        }

        public void NotifyEndOfModalDialog(int modalId)
        {
            --sModalDialogs;
        }

        public void DisplayHelpTopic(int helpContextId, string helpFile, string arg3, string arg4, string arg5, string arg6)
        {
            MessageBox.Show("The stand-in engine has no help file. Requested help topic: " + helpContextId, "TestStand Help");
        }

        /// <summary>
        /// This stub always shows a folder picker and ignores the options, filter, default
        /// extension and button text. TestStand's dialog picks files unless the options ask for
        /// folders. Here both output arrays are the same array.
        /// </summary>
        public bool DisplayFileDialog(string dlgTitle, string openButtonText, string initialPath, out string[] selectedPaths,
            out string[] absolutePaths, int options, string defaultExtension, int win32Flags, string fileFilter,
            object adapterKeyNameVal, ref object fileFilterIndex, ref object currentDirectory)
        {
            selectedPaths = absolutePaths = new string[0];
            using (var dialog = new FolderBrowserDialog { Description = dlgTitle, SelectedPath = initialPath })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                selectedPaths = absolutePaths = new[] { dialog.SelectedPath };
                return true;
            }
        }

        #endregion

        #region Property objects

        public PropertyObject NewPropertyObject(PropertyValueTypes valueType, bool asArray, string typeNameParam, int options)
        {
            return new PropertyObject(valueType, asArray);
        }

        /// <summary>
        /// The file type is ignored, so every file this stub returns behaves the same way.
        /// TestStand creates a file of the requested type.
        /// </summary>
        public PropertyObjectFile NewPropertyObjectFile(PropertyObjectFileTypes fileType)
        {
            return new PropertyObjectFile();
        }

        public string SerializeObjects(PropertyObject[] objects, int options)
        {
            var list = new PropertyObject(PropertyValueTypes.PropValType_Container, true);
            for (var i = 0; i < objects.Length; ++i)
            {
                list.SetPropertyObjectByOffset(i, 0, objects[i]);
            }
            return list.ToText();
        }

        public PropertyObject[] UnserializeObjectsAndTypes(string serializedString, out TypeUsageList typesUsed, int options, TypeConflictHandlerTypes handlerType)
        {
            typesUsed = new TypeUsageList();
            var list = PropertyObject.FromText(serializedString);
            return Enumerable.Range(0, list.GetNumElements()).Select(i => list.GetPropertyObjectByOffset(i, 0)).ToArray();
        }

        #endregion
    }
}

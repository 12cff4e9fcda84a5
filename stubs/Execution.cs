// Stand-in for TestStand executions (NationalInstruments.TestStand.Interop.API). Each execution runs
// on its own thread. The only sequence the stand-in station can run is "ProcessRawResultsFile" of its
// own NI_OfflineResultsGenerator.seq: it reads a raw results file (property text format: ID,
// UUTResults[n].SerialNumber/Status/Steps[m].Name/Status/Value), writes one text report into the
// report directory of the given result processing configuration and returns the report's path in
// Result.ReportPaths. While Cfg/Station.ini sets BreakOnFirstStep = True, executions wait at their
// first step until the setting is cleared or they are terminated or aborted.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;

namespace NationalInstruments.TestStand.Interop.API
{
    public enum ExecutionRunStates
    {
        ExecutionRunning,
        ExecutionCleanup,
        ExecutionStopped
    }

    public enum ExecutionTerminationStates
    {
        ExecutionDidNotTerminate,
        ExecutionTerminating,
        ExecutionAborting
    }

    public class Execution
    {
        internal const string GeneratorSequenceName = "ProcessRawResultsFile";

        private readonly ManualResetEvent mDone = new ManualResetEvent(false);
        private volatile ExecutionRunStates mRunState = ExecutionRunStates.ExecutionRunning;
        private volatile ExecutionTerminationStates mTerminationState = ExecutionTerminationStates.ExecutionDidNotTerminate;

        internal Execution(SequenceFile sequenceFile, string sequenceName, PropertyObject sequenceArgs)
        {
            Result = new PropertyObject(PropertyValueTypes.PropValType_Container, false);
            lock (Station.Executions)
            {
                Station.Executions.Add(this);
            }
            new Thread(() => Run(sequenceFile, sequenceName, sequenceArgs)) { IsBackground = true }.Start();
        }

        public string ErrorMessage { get; private set; }

        public PropertyObject Result { get; private set; }

        internal static List<Execution> Incomplete()
        {
            lock (Station.Executions)
            {
                return new List<Execution>(Station.Executions);
            }
        }

        public void GetStates(out ExecutionRunStates runState, out ExecutionTerminationStates termState)
        {
            runState = mRunState;
            termState = mTerminationState;
        }

        public bool WaitForEnd(int millisecondTimeout)
        {
            return mDone.WaitOne(millisecondTimeout);
        }

        /// <summary>
        /// In this stub, Terminate and Abort only set a flag, which Run checks while held at the
        /// first step and before each UUT. The run state then goes straight to ExecutionStopped
        /// with no cleanup. In TestStand, terminating still runs the cleanup steps and aborting
        /// skips them; here both simply stop.
        /// </summary>
        public void Terminate()
        {
            if (mTerminationState == ExecutionTerminationStates.ExecutionDidNotTerminate)
            {
                mTerminationState = ExecutionTerminationStates.ExecutionTerminating;
            }
        }

        public void Abort()
        {
            mTerminationState = ExecutionTerminationStates.ExecutionAborting;
        }

        private bool Stopping
        {
            get { return mTerminationState != ExecutionTerminationStates.ExecutionDidNotTerminate; }
        }

        private void Run(SequenceFile sequenceFile, string sequenceName, PropertyObject sequenceArgs)
        {
            try
            {
                if (!Station.IsHostSequenceFile(sequenceFile.Path, Station.GeneratorFileName) || sequenceName != GeneratorSequenceName)
                {
                    throw new InvalidOperationException("Sequence '" + sequenceName + "' not found in '" + sequenceFile.Path + "'.");
                }
                while (!Stopping && Station.ReadStationSetting("BreakOnFirstStep", false))
                {
                    Thread.Sleep(100);
                }
                var reportPath = GenerateReport(sequenceArgs);
                if (reportPath != null)
                {
                    Result.SetValString("ReportPaths[0]", (int)PropertyOptions.PropOption_InsertIfMissing, reportPath);
                }
            }
            catch (Exception exception)
            {
                ErrorMessage = exception.Message;
            }
            finally
            {
                mRunState = ExecutionRunStates.ExecutionStopped;
                lock (Station.Executions)
                {
                    Station.Executions.Remove(this);
                }
                mDone.Set();
            }
        }

        private string GenerateReport(PropertyObject arguments)
        {
            var rawResultsFile = arguments.GetValString("RawResultsFile", 0);
            var data = PropertyObject.FromText(File.ReadAllText(rawResultsFile));
            var id = data.GetValString("ID", 0);
            var uutResults = data.GetPropertyObject("UUTResults", 0);
            var configuration = arguments.GetPropertyObject("Configuration", 0);
            var callbacksFile = arguments.GetValString("CallbacksFile", 0);

            var report = new StringBuilder();
            report.AppendLine("Report of raw results file: " + rawResultsFile);
            report.AppendLine("TSR ID: " + id);
            report.AppendLine("Result processing configuration: " + configuration.GetValString("Name", 0));
            report.AppendLine("Callbacks file: " + (callbacksFile.Length > 0 ? callbacksFile : "(none)"));
            for (var i = 0; i < uutResults.GetNumElements(); ++i)
            {
                if (Stopping)
                {
                    return null;
                }
                var uut = uutResults.GetPropertyObjectByOffset(i, 0);
                report.AppendLine();
                report.AppendLine("UUT " + (i + 1) + ": serial number " + uut.GetValString("SerialNumber", 0) + ", " + uut.GetValString("Status", 0));
                var steps = uut.Exists("Steps", 0) ? uut.GetPropertyObject("Steps", 0) : null;
                for (var j = 0; steps != null && j < steps.GetNumElements(); ++j)
                {
                    var step = steps.GetPropertyObjectByOffset(j, 0);
                    var value = step.Exists("Value", 0) ? " (" + step.GetValNumber("Value", 0).ToString(CultureInfo.InvariantCulture) + ")" : "";
                    report.AppendLine("    " + step.GetValString("Name", 0) + ": " + step.GetValString("Status", 0) + value);
                }
            }

            var directory = configuration.Exists("ReportOptions.Directory", 0) ? configuration.GetValString("ReportOptions.Directory", 0) : "";
            directory = Station.ToLocalPath(directory.Length > 0 ? directory : "Reports");
            Directory.CreateDirectory(directory);
            var baseName = Path.GetFileNameWithoutExtension(rawResultsFile) + "_Report";
            var reportPath = Path.Combine(directory, baseName + ".txt");
            for (var n = 1; File.Exists(reportPath); ++n)
            {
                reportPath = Path.Combine(directory, baseName + "_" + n + ".txt");
            }
            File.WriteAllText(reportPath, report.ToString());
            return reportPath;
        }
    }
}

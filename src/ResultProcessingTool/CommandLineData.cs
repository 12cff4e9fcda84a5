/*
 * Carries command-line settings as settable properties, with defaults set in the constructor.
 * Errors is not stored; it is derived from whatever has been added to ErrorStrings.
 */
using System;
using System.Collections.Generic;

namespace ResultProcessingTool
{
    internal class CommandLineData
    {
        public enum ProcessingOptionEnum
        {
            NoOption,
            All,
            None,
            Profiles,
            Files,
            Multiple,
            UserClick
        }

        public enum TrayStateEnum
        {
            NoOption,
            SendToTray,
            ShowWindow
        }

        public enum DefaultForFilesMissingDataEnum
        {
            NoOption,
            Process,
            DontProcess
        }


        public bool Errors
        {
            get
            {
                // Requires ErrorStrings to be non-null. The constructor starts it as an empty
                // list, so Errors stays false until a string is added.
                return ErrorStrings.Count > 0;
            }
        }

        public IList<string> ErrorStrings { get; set; }

        public bool ShowHelp { get; set; }

        public TrayStateEnum TrayState { get; set; }

        public bool ExitWhenDone { get; set; }

        public int ExitWhenDoneTimer { get; set; }

        public bool Quit { get; set; }

        public bool FirstLaunch { get; set; }

        public String LogLevel { get; set; }

        public String UserClickedFile { get; set; }

        public DefaultForFilesMissingDataEnum DefaultForFilesMissingData { get; set; }

        public bool IsInteractive { get; set; }

        public ProcessingOptionEnum ProcessingOption { get; set; }

        public IList<String> ProfilesToActivate { get; set; }

        public IList<String> FilesToCopy { get; set; }

        public bool ShowSplashScreen { get; set; }

        /// <summary>
        /// The lists start empty rather than null, so callers can add to them directly.
        /// IsInteractive and ShowSplashScreen default to true and the other bools to false.
        /// TrayState is not set here, so it keeps its zero value, NoOption.
        /// </summary>
        public CommandLineData()
        {
            ProcessingOption = ProcessingOptionEnum.NoOption;
            DefaultForFilesMissingData = DefaultForFilesMissingDataEnum.NoOption;

            ProfilesToActivate = new List<String>();
            FilesToCopy = new List<String>();
            ErrorStrings = new List<String>();

            IsInteractive = true;
            ShowSplashScreen = true;
        }
    }
}

/*
 * Holds shared constants: the raw-results and .info extensions with their search patterns, lock
 * wait times in milliseconds (-1 meaning no timeout), the generator sequence file and sequence
 * name, and the string-file section.
 */
namespace ResultProcessingToolData
{
    public static class OfflineProcessingConstants
    {
        public const string RESULT_FILE_DOT_EXTENSION = ".tsr";
        public const string RESULT_FILE_PATTERN = "*.tsr";
        public const string INFO_DOT_EXTENSION = ".info";
        public const string INFO_PATTERN = "*.info";
        public const int WAIT_FOR_LOCK_INDEFINITELY = -1;
        public const int WAIT_FOR_LOCK_5_SECONDS = 5000;

        public const string GENERATOR_SEQUENCE_FILE = "NI_OfflineResultsGenerator.seq";
        public const string GENERATOR_SEQUENCE = "ProcessRawResultsFile";
        public const string LOCALIZATION_SECTION = "RESULTS_SERIALIZER";
    }
}

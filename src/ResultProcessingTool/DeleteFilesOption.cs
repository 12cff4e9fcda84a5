/*
 * Choices for when files are deleted, with Invalid as zero.
 */
namespace ResultProcessingTool
{
    public enum DeleteFilesOption
    {
        Invalid,
        DoNotDelete,
        Immediately,
        AfterDays,
        AfterNumberOfFiles
    }
}

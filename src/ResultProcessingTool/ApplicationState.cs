/*
 * Names the application's lifecycle states, from initialization through exiting.
 */
namespace ResultProcessingTool
{
    internal enum ApplicationState
    {
        Initializing,
        Normal,
        CleaningUp,
        ShuttingDown,
        Exiting
    }
}

/*
 * Delegate type for handlers that take only the sender and return nothing.
 */
namespace ResultProcessingTool {
    public delegate void ShowOfflineProcessingUtilityHandler(object sender);
}

namespace ResultProcessingToolData
{
    public enum ProcessingState
    {
        /// <summary>Found by scanning the outbox: the file is already processed.</summary>
        Scanning,
        /// <summary>In the inbox of a paused profile.</summary>
        Waiting,
        Queued,
        Processing,
        /// <summary>The file has no completion mark; it is processed only when that is allowed.</summary>
        MissingData,
        Error
    }
}

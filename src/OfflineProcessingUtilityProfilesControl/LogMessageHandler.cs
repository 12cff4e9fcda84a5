using System;
using System.Collections.Generic;
using ResultProcessingToolData;

namespace OfflineProcessingUtilityProfilesControl
{
    /// <summary>
    /// Keeps the messages that the Logger passes on, and tells the log viewer of each new one.
    /// Lock the handler to read Messages and subscribe to MessageLogged with no message between.
    /// </summary>
    public class LogMessageHandler
    {
        private readonly List<LogMessage> mMessages = new List<LogMessage>();

        public event Action<LogMessage> MessageLogged;

        public List<LogMessage> Messages
        {
            get
            {
                lock (this)
                {
                    // Returns a copy, so callers can enumerate it while HandleMessage keeps adding
                    // under the lock.
                    return new List<LogMessage>(mMessages);
                }
            }
        }

        internal void HandleMessage(LogMessage message)
        {
            lock (this)
            {
                mMessages.Add(message);
                var messageLogged = MessageLogged;
                if (messageLogged != null)
                {
                    // Raised inside the lock, so a reader that copies Messages and subscribes
                    // under this same lock misses no message and gets none twice.
                    messageLogged(message);
                }
            }
        }
    }
}

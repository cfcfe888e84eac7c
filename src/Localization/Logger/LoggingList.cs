using System;
using System.Collections.Generic;

namespace RenroVik.Localization.Logger
{
    /// <summary>
    /// The server's log. Entries may be added from any thread; Changed is raised on the thread
    /// that added the entry.
    /// </summary>
    public class LoggingList
    {
        public class LogEntry
        {
            public DateTime Time { get; private set; }
            public string Message { get; private set; }

            public LogEntry(DateTime time, string message)
            {
                this.Time = time;
                this.Message = message;
            }
        }

        private readonly List<LogEntry> entries = new List<LogEntry>();

        public event EventHandler Changed;

        public void AppendLog(string message)
        {
            // This is the same lock as ToArray, so readers never see the list mid-add.
            lock (this.entries)
            {
                this.entries.Add(new LogEntry(DateTime.Now, message));
            }
            // The handler is copied to a local so that a removal on another thread cannot leave a
            // null to call. It is raised outside the lock so handlers do not hold up other
            // writers.
            EventHandler changed = this.Changed;
            if (changed != null)
                changed(this, EventArgs.Empty);
        }

        public void AppendLogAndSet(Exception e)
        {
            this.AppendLog(string.Format("{0}: {1}", e.GetType().Name, e.Message));
        }

        /// <summary>
        /// This is a copy: entries added later do not show in it.
        /// </summary>
        public LogEntry[] ToArray()
        {
            lock (this.entries)
            {
                return this.entries.ToArray();
            }
        }
    }
}

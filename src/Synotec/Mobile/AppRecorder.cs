using System;
using System.Collections.Generic;

namespace Synotec.Mobile
{
    /// <summary>
    /// Keeps what the screens send through NativeScriptingManager (element events and state), in
    /// order, while Recording is on.
    /// </summary>
    public class AppRecorder
    {
        private readonly List<string> _entries = new List<string>();

        public bool Recording { get; set; }

        public IReadOnlyList<string> Entries
        {
            get { lock (_entries) return _entries.ToArray(); }
        }

        public void Record(string method, int hashCode, IDictionary<string, string> parameters)
        {
            if (!Recording)
                return;

            var entry = method + " " + hashCode + " " + (parameters == null ? "" : string.Join(";", parameters));
            lock (_entries)
                _entries.Add(entry);
        }

        public void Clear()
        {
            lock (_entries)
                _entries.Clear();
        }
    }
}

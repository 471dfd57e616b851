// Stand-in for the application platform: the catalogue (LIS) server's update sessions (kept in memory).
using System;
using System.Collections.Generic;

namespace talnerex.LicenseManager.LIS.Server
{
    public class SessionManager
    {
        private readonly HashSet<string> _sessions = new HashSet<string>();

        public static SessionManager Instance { get; } = new SessionManager();

        public string OpenSession()
        {
            string id = Guid.NewGuid().ToString("N");
            lock (_sessions) _sessions.Add(id);
            return id;
        }

        public void CloseSession(string sessionId)
        {
            lock (_sessions)
                if (!_sessions.Remove(sessionId ?? string.Empty))
                    throw new InvalidOperationException("Unknown LIS session " + sessionId + ".");
        }

        public bool IsOpen(string sessionId)
        {
            lock (_sessions) return sessionId != null && _sessions.Contains(sessionId);
        }
    }
}

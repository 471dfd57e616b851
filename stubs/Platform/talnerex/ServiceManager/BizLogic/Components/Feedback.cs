// Stand-in for the legacy service manager engine of the platform: product feedback; on when the setting FeedbackEnabled is true, kept as JSON in the table Feedback (made on first use).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Stubs;
using Stubs.Data;

namespace talnerex.ServiceManager.BizLogic.Components
{
    public class Feedback
    {
        public bool Enabled() => bool.TryParse(StubSettings.Get("FeedbackEnabled"), out bool enabled) && enabled;

        /// <summary>Keeps the feedback (the modules' feedback info, stored as JSON).</summary>
        public void Send(object info)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            if (!Enabled()) throw new InvalidOperationException("Feedback is not enabled.");
            SqlDb.Execute("CREATE TABLE IF NOT EXISTS Feedback (ID UNIQUEIDENTIFIER COLLATE NOCASE PRIMARY KEY, Data TEXT, CreatedDate DATETIME)", null);
            SqlDb.Execute("INSERT INTO Feedback (ID, Data, CreatedDate) VALUES (@id, @data, @date)",
                new Dictionary<string, object> { { "@id", Guid.NewGuid() }, { "@data", JsonConvert.SerializeObject(info) }, { "@date", DateTime.UtcNow } });
        }
    }
}

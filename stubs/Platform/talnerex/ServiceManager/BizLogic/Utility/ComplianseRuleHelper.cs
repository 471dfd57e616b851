// Stand-in for the application platform: raises compliance rule events; the stand-in has no rule engine, so the events are kept in a list.
using System;
using System.Collections.Generic;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;

namespace talnerex.ServiceManager.BizLogic.Utility
{
    public static class ComplianseRuleHelper
    {
        private static readonly List<KeyValuePair<Guid, ObjectDescriptor>> Raised = new List<KeyValuePair<Guid, ObjectDescriptor>>();

        /// <summary>The events raised so far (rule ID and object).</summary>
        public static IReadOnlyList<KeyValuePair<Guid, ObjectDescriptor>> RaisedEvents
        {
            get { lock (Raised) return Raised.ToArray(); }
        }

        public static void RaiseCREvent(Guid ruleId, ObjectDescriptor target)
        {
            lock (Raised) Raised.Add(new KeyValuePair<Guid, ObjectDescriptor>(ruleId, target));
        }
    }
}

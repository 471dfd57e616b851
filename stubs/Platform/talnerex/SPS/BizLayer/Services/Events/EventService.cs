// Stand-in for the application platform: the business layer's event service (object events to their subscribers).
using System;
using talnerex.SPS.DataLayer;

namespace talnerex.SPS.BizLayer.Services.Events
{
    /// <summary>Sends object events to the handlers attached in this process (the platform's event subscribers).</summary>
    public class EventService
    {
        public static EventService Instance { get; } = new EventService();

        /// <summary>Raised for every object an on-delete event is sent for, before it is deleted.</summary>
        public event EventHandler<SPSObject> OnDelete;

        public void SendOnDeleteEvent(SPSObject spsObject) => OnDelete?.Invoke(this, spsObject);
    }
}

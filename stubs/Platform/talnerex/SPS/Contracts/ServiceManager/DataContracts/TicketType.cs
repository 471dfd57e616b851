// Stand-in for the application platform.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valnonex.Contracts.Platform.Data;

namespace talnerex.SPS.Contracts.ServiceManager.DataContracts
{
    public enum TicketType
    {
        Ticket,
        Incident,
        ServiceRequest,
        Task,
        Problem,
        Change,
        TaskTicket = Ticket,
        ChangeRequest = Change,
        UserRequest = 6,
    }
}

/*
 * Describes one Kb article hit, as held in the KbArticles arrays of both search result types. It
 * carries identifiers, state and type as raw ints with matching display strings, last-revision
 * data, subject, solution text and rating figures.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using talnerex.SPS.Contracts.ServiceManager.DataContracts;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Contracts.ServiceManagement.DataContracts;
using Valnonex.Contracts.ServiceManagement.DataContracts.EQM;
using Valnonex.Contracts.ServiceManagement.DataContracts.TimeTracking;
using Valnonex.Contracts.ServiceManagement.DataContracts.CallTracker;
using Valnonex.ServiceManager.Contracts.DataContracts;

namespace Valnonex.Contracts.ServiceManagement.DataContracts.SearchTickets
{
    public class KbArticleSearchResultItem
    {
        public Guid Id { get; set; }
        public Guid ObjectId { get; set; }
        /// <summary>
        /// The numeric State and StateString are separate properties, so nothing keeps the text in
        /// step with the number. The same holds for Type and TypeString.
        /// </summary>
        public int State { get; set; }
        public string StateString { get; set; }
        public int Type { get; set; }
        public string TypeString { get; set; }
        public Guid LastRevisedBy { get; set; }
        public DateTime LastRevisedOn { get; set; }
        public string TicketNumber { get; set; }
        public string Subject { get; set; }
        public string Solution { get; set; }
        public float RatingAverage { get; set; }
        public int RatingsCount { get; set; }
    }
}

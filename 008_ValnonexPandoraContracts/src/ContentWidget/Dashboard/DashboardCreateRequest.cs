/*
 * Request to create a dashboard with a title under a parent object id.
 */
using System;

namespace Valnonex.Pandora.Contracts.ContentWidget.Dashboard
{
    public class DashboardCreateRequest
    {
        public string Title { get; set; }
        public Guid ParentId { get; set; }
    }
}

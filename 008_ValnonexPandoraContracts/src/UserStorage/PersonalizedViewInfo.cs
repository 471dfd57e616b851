/*
 * Describes one personalized view by type, application and id, with a display string and the
 * entity type it shows.
 */
using System;

namespace Valnonex.Pandora.Contracts.UserStorage
{
    public class PersonalizedViewInfo
    {
        public PersonalizedViewType ViewType { get; set; }

        public Guid ApplicationId { get; set; }

        public Guid Id { get; set; }

        public string DisplayString { get; set; }

        public string EntityType { get; set; }

        public string EntityDisplayName { get; set; }
    }
}

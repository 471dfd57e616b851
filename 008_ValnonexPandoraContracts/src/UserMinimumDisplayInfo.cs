using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Descibes the minimum display information for a user.
    /// </summary>
    public class UserMinimumDisplayInfo
    {
        public string Avatar { get; set; }

        public string Title { get; set; }

        public Guid Id { get; set; }

        public string Abbr { get; set; }
    }
}

using System;
using System.Linq;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Row of class PDRAudienceClass: who an object is meant for.</summary>
    public class AudienceFragment : PandoraFragment
    {
        public AudienceFragment() : base("PDRAudienceClass")
        {
        }

        /// <summary>The schema id of PDRAudienceClass.</summary>
        public static Guid ClassId => talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassGetIDFromName("PDRAudienceClass");

        public bool Configured
        {
            get => Get<bool>("Configured");
            set => Set("Configured", value);
        }

        public bool Unrestricted
        {
            get => Get<bool>("Unrestricted");
            set => Set("Unrestricted", value);
        }

        /// <summary>The users the audience names, as a comma separated list of IDs.</summary>
        public string Users
        {
            get => Get<string>("Users");
            set => Set("Users", value);
        }

        /// <summary>Restricts the audience to the given user (added to its users).</summary>
        public void AddUser(Guid userId)
        {
            var users = (Users ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (!users.Contains(userId.ToString("D"), StringComparer.OrdinalIgnoreCase)) users.Add(userId.ToString("D"));
            Users = string.Join(",", users);
            Configured = true;
            Unrestricted = false;
        }
    }
}

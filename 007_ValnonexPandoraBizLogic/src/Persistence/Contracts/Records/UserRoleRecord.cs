/*
 * Gives typed access to a stored user role: the record exposes its SPSSecurityClassRole row as a
 * fragment, and the fragment's properties read and write the Name, MembershipMaintenance and
 * SecurityGroup columns by column name through the fragment base's Get and Set.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts.Entities
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class UserRoleRecord : PandoraRecord
    {
        /// <summary>
        /// Null while the record has no adapter, because of the null-conditional call.
        /// </summary>
        public UserRoleFragment UserRoleBase => Adapter?.GetFragment<UserRoleFragment>();
    }

    /// <summary>Row of class SPSSecurityClassRole.</summary>
    public class UserRoleFragment : PandoraFragment
    {
        public UserRoleFragment() : base("SPSSecurityClassRole")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        public int MembershipMaintenance
        {
            get => Get<int>("MembershipMaintenance");
            set => Set("MembershipMaintenance", value);
        }

        public Guid SecurityGroup
        {
            get => Get<Guid>("SecurityGroup");
            set => Set("SecurityGroup", value);
        }
    }
}

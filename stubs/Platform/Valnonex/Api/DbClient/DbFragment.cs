// Stand-in for the application platform: a fragment of the data layer behind <see cref="IDbFragment"/>.
using System;
using talnerex.SPS.DataLayer;
using Valnonex.Common;

namespace Valnonex.Api.DbClient
{
    public class DbFragment : IDbFragment
    {
        public DbFragment(SPSFragment fragment)
        {
            Fragment = fragment ?? throw new ArgumentNullException(nameof(fragment));
        }

        protected SPSFragment Fragment { get; }

        public Guid ID => Fragment.FragmentID;

        public object this[string column]
        {
            get => Fragment[column];
            set => Fragment[column] = value;
        }

        public void Update() => Fragment.Update();
    }
}

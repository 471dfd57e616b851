// Stand-in for the application platform: the data change tracking's codes for a changed fragment.
namespace Valnonex.Persistence.Contracts
{
    public static class DataChangeManager
    {
        /// <summary>How a fragment changed (the same numbers as the configuration project's change operations).</summary>
        public static class FragmentChangeType
        {
            public const int Modify = 1;
            public const int Create = 2;
            public const int Delete = 3;
        }
    }
}

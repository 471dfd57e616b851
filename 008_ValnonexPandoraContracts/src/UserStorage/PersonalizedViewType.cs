/*
 * Three view sets: All at 0 as the default, FavouriteViews at 1 and RecentViews at 2.
 */
namespace Valnonex.Pandora.Contracts.UserStorage
{
    public enum PersonalizedViewType
    {
        All = 0,
        FavouriteViews = 1,
        RecentViews = 2
    }
}

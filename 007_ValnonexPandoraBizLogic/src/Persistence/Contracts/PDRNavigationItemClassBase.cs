namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>The navigation item class of the data layer; callers name it with nameof.</summary>
    public sealed class PDRNavigationItemClassBase
    {
        private PDRNavigationItemClassBase()
        {
        }
    }
}
